/* Stand-in for the one user32.dll (Windows) function the program calls: DestroyIcon.
   Mono maps "user32.dll" to libMonoSupportW, which lacks it; built as libuser32.dll.so beside the
   exe, this is found first. Mono's icon handles are managed objects, so there is nothing to free. */
int DestroyIcon(void *h)
{
    (void)h;
    return 1;
}
