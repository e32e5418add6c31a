// Stand-in for CRI File System (CRIWARE Unity plug-in): installs download the URL to the local path over HTTP for real; loads read the file's bytes.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class CriWare
{
    public static string installTargetPath
    {
        get { return Application.persistentDataPath; }
    }
}

public class CriFsRequest
{
    internal Task work;

    public string error { get; protected set; }

    public CustomYieldInstruction WaitForDone(MonoBehaviour mb)
    {
        return new WaitUntil(() => work.IsCompleted);
    }
}

public class CriFsInstallRequest : CriFsRequest
{
    internal CriFsInstallRequest(string sourcePath, string destinationPath)
    {
        this.sourcePath = sourcePath;
        work = Install(destinationPath);
    }

    public string sourcePath { get; }

    private async Task Install(string destinationPath)
    {
        try
        {
            await CriFsUtility.Download(sourcePath, destinationPath, CancellationToken.None);
        }
        catch (Exception ex)
        {
            error = ex.Message;
        }
    }
}

public class CriFsLoadFileRequest : CriFsRequest
{
    internal CriFsLoadFileRequest(string path)
    {
        work = Load(path);
    }

    public byte[] bytes { get; private set; }

    private async Task Load(string path)
    {
        try
        {
            bytes = await File.ReadAllBytesAsync(path);
        }
        catch (Exception ex)
        {
            error = ex.Message;
        }
    }
}

public class CriFsUtility
{
    private static readonly HttpClient client = new HttpClient();

    /// <summary>
    /// The done delegate is never called here, unlike CRI's, which calls it once the install ends;
    /// callers have to poll the request instead.
    /// </summary>
    public static CriFsInstallRequest WebInstall(string srcPath, string dstPath, Action<CriFsInstallRequest> doneDelegate)
    {
        return new CriFsInstallRequest(srcPath, dstPath);
    }

    /// <summary>
    /// The read unit size is ignored and the whole file is read in one call, unlike CRI's, which
    /// reads in units of that size.
    /// </summary>
    public static CriFsLoadFileRequest LoadFile(string path, int readUnitSize)
    {
        return new CriFsLoadFileRequest(path);
    }

    // Fails on an HTTP error status; the file is written only once all of it has arrived.
    internal static async Task Download(string url, string path, CancellationToken token)
    {
        var bytes = await client.GetByteArrayAsync(url, token);
        await File.WriteAllBytesAsync(path, bytes, token);
    }
}

public class CriFsWebInstaller : IDisposable
{
    public enum Status
    {
        Stop,
        Busy,
        Complete,
        Error
    }

    public struct StatusInfo
    {
        public Status status;
    }

    public struct ModuleConfig
    {
        public int numInstallers;
    }

    private Task copying;
    private CancellationTokenSource cancel;

    public static bool isInitialized { get; private set; }

    public static ModuleConfig defaultModuleConfig
    {
        get { return new ModuleConfig(); }
    }

    /// <summary>
    /// The config is ignored here, unlike CRI's, which sizes the module by its installer count.
    /// </summary>
    public static void InitializeModule(ModuleConfig config)
    {
        isInitialized = true;
    }

    public static void FinalizeModule()
    {
        isInitialized = false;
    }

    // Each installer's status is read from its download when asked, so there is nothing to advance here.
    public static void ExecuteMain()
    {
    }

    public void Copy(string url, string dstPath)
    {
        cancel = new CancellationTokenSource();
        copying = CriFsUtility.Download(url, dstPath, cancel.Token);
    }

    public StatusInfo GetStatusInfo()
    {
        var info = new StatusInfo();
        if (copying == null)
        {
            info.status = Status.Stop;
        }
        else if (!copying.IsCompleted)
        {
            info.status = Status.Busy;
        }
        else
        {
            info.status = copying.IsCompletedSuccessfully ? Status.Complete : Status.Error;
        }
        return info;
    }

    public void Stop()
    {
        if (cancel != null)
        {
            cancel.Cancel();
            cancel = null;
        }
        copying = null;
    }

    public void Dispose()
    {
        Stop();
    }
}
