/*
 * Tracks this process's CPU percentage, working-set bytes and thread count in rolling windows of
 * the five newest samples. Each call to `Sample` refreshes the process data and pushes one value
 * into each window. The getters return the mean of whatever is held, or 0 before the first sample.
 * CPU percentage is processor time used since the previous sample, divided by wall time elapsed,
 * divided by the core count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

public class cp_SystemMonitor{
        

    private Queue<float> cpuUsages;
    private Queue<long> memoryUsages;
    private Queue<int> threadCounts;
    private Process currentProcess;
    /// <summary>
    /// Together with `lastTotalProcessorTime`, this is the baseline the next CPU sample measures
    /// its deltas from.
    /// </summary>
    private DateTime lastSampleTime;

    private TimeSpan lastTotalProcessorTime;

    /// <summary>
    /// Physical cores from WMI. It is 0 when the query finds nothing, in which case the logical
    /// processor count is used instead.
    /// </summary>
    private int _physicalCoreCount;
    public cp_SystemMonitor() {
        currentProcess = Process.GetCurrentProcess();
        currentProcess.Refresh();
        // The 5 is only the initial capacity; the size limit is enforced by the dequeue after each
        // enqueue.
        cpuUsages = new Queue<float>(5);
        memoryUsages = new Queue<long>(5);
        threadCounts = new Queue<int>(5);
        lastSampleTime = DateTime.Now;
        lastTotalProcessorTime = currentProcess.TotalProcessorTime;

        _physicalCoreCount = GetPhysicalCoreCount();
    }

    /// <summary>
    /// Adds `NumberOfCores` over every `Win32_Processor` instance, so a two-socket machine counts
    /// both sockets. Entries with a null or non-numeric value are skipped.
    /// </summary>
    public static int GetPhysicalCoreCount()
    {
        // 使用管理对象搜索器来获取处理器信息
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT NumberOfCores FROM Win32_Processor"))
        {
            int totalCores = 0;
            foreach (ManagementObject queryObj in searcher.Get())
            {
                // 注意：这里将属性值转换为整数类型而不是UInt32
                if (queryObj["NumberOfCores"] != null && int.TryParse(queryObj["NumberOfCores"].ToString(), out int cores))
                {
                    totalCores += cores;
                }
            }
            return totalCores;
        }
    }

    public void Sample() {
        // Without `Refresh`, the `Process` object keeps returning the values cached at its last
        // refresh.
        currentProcess.Refresh();

        UpdateCPUUsage();
        UpdateMemoryUsage();
        UpdateThreadCount();
    }

    private void UpdateCPUUsage() {
        DateTime currentTime = DateTime.Now;
        TimeSpan totalProcessorTime = currentProcess.TotalProcessorTime;
        double cpuUsage = 0;

        if( _physicalCoreCount > 0) {

            // Example: 200 ms of CPU time over 1000 ms of wall time on 4 cores gives 200 / 1000 /
            // 4 * 100 = 5%. The result can exceed 100 when more threads are busy than there are
            // physical cores.
            cpuUsage = (totalProcessorTime - lastTotalProcessorTime).TotalMilliseconds /
                                        (currentTime - lastSampleTime).TotalMilliseconds /
                                        _physicalCoreCount * 100;
        }
        else {

            cpuUsage = (totalProcessorTime - lastTotalProcessorTime).TotalMilliseconds /
                                        (currentTime - lastSampleTime).TotalMilliseconds /
                                        Environment.ProcessorCount * 100;
        }

            cpuUsages.Enqueue((float)cpuUsage);
        if (cpuUsages.Count > 5) {
            cpuUsages.Dequeue();
        }

        // The baseline is moved only after the delta is computed, so each sample covers exactly
        // the interval since the previous call.
        lastSampleTime = currentTime;
        lastTotalProcessorTime = totalProcessorTime;
    }

    private void UpdateMemoryUsage() {
        long currentMemoryUsage = currentProcess.WorkingSet64;
        memoryUsages.Enqueue(currentMemoryUsage);
        if (memoryUsages.Count > 5) {
            memoryUsages.Dequeue();
        }
    }

    private void UpdateThreadCount() {
        int currentThreadCount = currentProcess.Threads.Count;
        threadCounts.Enqueue(currentThreadCount);
        if (threadCounts.Count > 5) {
            threadCounts.Dequeue();
        }
    }

    public float GetCPUUsage() {
        return CalculateAverage(cpuUsages);
    }

    public long GetUsedMemory() {
        return CalculateAverage(memoryUsages);
    }

    public int GetThreadCount() {
        return CalculateAverage(threadCounts);
    }

    private float CalculateAverage(Queue<float> data) {
        if (data.Count == 0) {
            return 0;
        }

        float sum = 0;
        foreach (float item in data) {
            sum += item;
        }

        return sum / data.Count;
    }

    private long CalculateAverage(Queue<long> data) {
        if (data.Count == 0) {
            return 0;
        }

        long sum = 0;
        foreach (long item in data) {
            sum += item;
        }

        return sum / data.Count;
    }

    /// <summary>
    /// Integer division truncates: samples 10, 11 and 11 sum to 32, and 32 / 3 returns 10.
    /// </summary>
    private int CalculateAverage(Queue<int> data) {
        if (data.Count == 0) {
            return 0;
        }

        int sum = 0;
        foreach (int item in data) {
            sum += item;
        }

        return sum / data.Count;
    }
}
