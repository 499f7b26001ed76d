/*
 * Answers on Windows whether another process named horizon-client is running. The check is skipped
 * when this process has that name itself, and any failure is logged and treated as no conflict.
 */
using System.Diagnostics;
using Horizon.Client.Services;

namespace Horizon.Client.Platforms.Windows.Services;

public class ConflictDetectionService : IConflictDetectionService
{
    public bool IsLegacyHorizonClientRunning()
    {
        try
        {
            // The name is matched without the .exe extension. An empty result falls straight
            // through to false.
            var processes = Process.GetProcessesByName("horizon-client");
            if (processes.Length > 0)
            {
                var currentProcess = Process.GetCurrentProcess();
                var currentProcessId = currentProcess.Id;
                Debug.WriteLine($"ConflictDetectionService: 当前进程: {currentProcessId} ({currentProcess.ProcessName})");
                
                // 检查当前进程是否是 horizon-client.exe（如果是，说明旧进程可能是 AvaloniaUI 版本）
                if (currentProcess.ProcessName.Equals("horizon-client", StringComparison.OrdinalIgnoreCase))
                {
                    Debug.WriteLine("ConflictDetectionService: 当前进程是 horizon-client.exe，跳过冲突检测");
                    return false;
                }
                
                // 检查是否有 MAUI 版本的进程（进程 ID 不同且不是当前进程）
                var hasOtherInstance = processes.Any(p => p.Id != currentProcessId);
                // Any matching process whose Id differs from this one counts as a conflict.
                if (hasOtherInstance)
                {
                    Debug.WriteLine("ConflictDetectionService: 检测到其他实例运行（可能是 MAUI 版本）");
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            // Errors while listing or reading processes are only logged, so the method returns
            // false.
            Debug.WriteLine($"ConflictDetectionService: 检测冲突时出错: {ex.Message}");
        }

        return false;
    }
}
