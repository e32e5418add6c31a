/*
 * Downloads CRI audio files from a remote host into local storage through a small pool of
 * CriFsWebInstaller objects, and writes a validation hash for each file that arrives. Callers set
 * the remote host, optionally validate or delete stale files, and register missing file names
 * while the loader is Idle. They then call StartInstall and must call Update regularly. In Busy,
 * Update steps the installer module, recycles finished installers and refills them from the
 * pending list until nothing is pending or running, then switches to Complete. Stop moves the
 * loader to StopProcessing, which stops running installers and resets every list before returning
 * to Idle.
 */
namespace Jalriren.Cri {
    using System;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Networking;

    public class CriJalrirenLoader : IDisposable {
        
        /// <summary>
        /// Set only by Initialize and cleared by Dispose; a second loader created while this is set
        /// logs an error and stays uninitialized.
        /// </summary>
        public static CriJalrirenLoader Instance;

        /// <summary>
        /// When the module is not yet initialized it is configured for this many installers, but
        /// Initialize creates one fewer, so at most four copies run at once.
        /// </summary>
        const int CONCURRENT = 5;

        public PathInfo pathInfo;
        
        /// <summary>
        /// _criFiles holds registered names not found locally; StartInstall turns each into a
        /// pending FileInfo in _fileInfos, which ConsumeInstallQueue moves to _execedFileInfos once
        /// its copy starts.
        /// </summary>
        HashSet<string> _criFiles;
        List<FileInfo> _fileInfos;
        List<FileInfo> _execedFileInfos;

        /// <summary>
        /// Each pooled installer sits in exactly one of these two collections; _info collects the
        /// final status of every finished, stopped or failed copy.
        /// </summary>
        Queue<CriFsWebInstaller> _idleInstallers;
        List<CriFsWebInstaller> _busyInstallers;
        List<CriFsWebInstaller.StatusInfo> _info;

        bool _disposed = false;
        
        public enum Status {
            Idle,
            Busy,
            Complete,
            StopProcessing,
        }

        Action _onEachComplete;

        public Status status { get; private set; }
        /// <summary>
        /// Reset by StartInstall and raised by one for each installer that reports Error.
        /// </summary>
        public int ErrorCnt { get; private set; }
        public bool IsInitialized { get; private set; }

        public CriJalrirenLoader() {
            if (!CriFsWebInstaller.isInitialized) {
                var config = CriFsWebInstaller.defaultModuleConfig;
                config.numInstallers = CONCURRENT;
                CriFsWebInstaller.InitializeModule(config);
            }
            Initialize(CONCURRENT - 1);
        }

        ~CriJalrirenLoader() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void SetRemoteHost(string remoteHost) {
            pathInfo = new PathInfo(new Uri(remoteHost));
        }

        void Initialize(int concurrent) {
            if (IsInitialized || Instance != null) {
                Debug.LogError("[CriJalrirenLoader] double initialized?");
                return;
            }
            _criFiles = new HashSet<string>();
            _fileInfos = new List<FileInfo>();
            _execedFileInfos = new List<FileInfo>();
            _idleInstallers = new Queue<CriFsWebInstaller>(concurrent);
            _busyInstallers = new List<CriFsWebInstaller>(concurrent);
            for (int i = 0; i < concurrent; ++i) {
                _idleInstallers.Enqueue(new CriFsWebInstaller());
            }
            _info = new List<CriFsWebInstaller.StatusInfo>();

            status = Status.Idle;
            Instance = this;
            IsInitialized = true;
        }

        /// <summary>
        /// Only an explicit Dispose releases the installers; a finalizer run skips them but still
        /// finalizes the module if this loader was initialized.
        /// </summary>
        void Dispose(bool disposing) {
            if (_disposed) {
                return;
            }

            if (disposing) {
                if (_busyInstallers != null) {
                    foreach (var installer in _busyInstallers) {
                        if (installer != null) {
                            installer.Dispose();
                        }
                    }
                }
                if (_idleInstallers != null) {
                    while (_idleInstallers.Count != 0) {
                        var installer = _idleInstallers.Dequeue();
                        installer.Dispose();
                    }
                }
            }

            if (IsInitialized) {
                CriFsWebInstaller.FinalizeModule();
                Instance = null;
            }
            Debug.Log("CriJalrirenLoader disposed.");
            _disposed = true;
        }

        public CriFsInstallRequest InstallFileRequest(string remotePath, string localPath) {
            return CriFsUtility.WebInstall(remotePath, localPath, null);
        }

        public CriFsLoadFileRequest LoadFile(string path) {
            // Passes 1024 * 1024 = 1,048,576 bytes as the size argument.
            return CriFsUtility.LoadFile(path, 1024 * 1024);
        }

        /// <summary>
        /// Deletes the file and, only when the main file existed, also its companion named by
        /// HashUtil.Md5FileName.
        /// </summary>
        public void DeleteCriFileIfExist(string filename) {
            if (IsCriInstalled(filename)) {
                string path = pathInfo.LocalCriFilePath(filename);
                File.Delete(path);
                Debug.Log("[CriJalrirenLoader] deleted " + path);
                
                var md5Filename = HashUtil.Md5FileName(filename);
                if (IsCriInstalled(md5Filename)) {
                    File.Delete(pathInfo.LocalCriFilePath(md5Filename));
                    Debug.Log("[CriJalrirenLoader] deleted " + md5Filename);
                }
            }
        }

        /// <summary>
        /// Compares the hash recorded for an installed file with the manifest value. On a mismatch
        /// both files are deleted, so a later registration sees the file as missing and downloads
        /// it again. A file that is not installed is left alone.
        /// </summary>
        public void ValidateCriFile(string filename, string manifestMd5) {
            if (IsCriInstalled(filename)) {
                string localMd5 = HashUtil.ReadMd5(pathInfo.LocalCriPath, filename);
                if (localMd5 != manifestMd5) {  // 異なる場合はファイルを削除して再DLさせる
                    Debug.Log("ValidateCriFile, deleting local file as md5 is not equal. " +
                              "local:" + localMd5 + " remote:" + manifestMd5);
                    DeleteCriFileIfExist(filename);
                }
            }
        }
        
        bool CheckIdle() {
            if (!IsIdle) {
                Debug.LogError("[CriJalrirenLoader] is not idle. cannot register or start load status=" + status);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registering is allowed only while Idle; names already present locally are skipped, and
        /// the HashSet drops duplicates.
        /// </summary>
        public void RegisterCriFile(string fileName) {
            if (!CheckIdle()) {
                return;
            }
            if (!IsCriInstalled(fileName)) {
                _criFiles.Add(fileName);
            }
        }

        public int RegisteredCount(){
            return _criFiles.Count;
        }

        /// <summary>
        /// The callback runs once for each successfully completed copy, from inside Update.
        /// </summary>
        public void StartInstall(Action OnEachComplete = null) {
            if (!CheckIdle()) {
                return;
            }

            _onEachComplete = OnEachComplete;

            ErrorCnt = 0;
            foreach (string filename in _criFiles) {
                _fileInfos.Add(new FileInfo(pathInfo, filename));
            }

            status = Status.Busy;
            ConsumeInstallQueue();
        }
        
        public bool IsCriInstalled(string fileName) {
            return File.Exists(pathInfo.LocalCriFilePath(fileName));
        }

        public bool IsCueInstalled(CriManifestCueSheet cue) {
            if (!IsCriInstalled(cue.acb)) {
                return false;
            }
            if (cue.IsAwbExist && !IsCriInstalled(cue.awb)) {
                return false;
            }
            return true;
        }
        
        void OnEachComplete() {
            if (_onEachComplete != null) {
                _onEachComplete();
            }
        }
        
        public void Stop() {
            status = Status.StopProcessing;
        }

        public bool IsIdle {
            get { return status == Status.Idle; }
        }

        public bool IsComplete {
            get { return status == Status.Complete; }
        }

        /// <summary>
        /// Nothing advances unless this is called, because ExecuteMain and the queue refill happen
        /// only here.
        /// </summary>
        public void Update() {
            switch (status) {
                case Status.Idle:
                case Status.Complete:
                    break;

                case Status.Busy:
                    CriFsWebInstaller.ExecuteMain();
                    int error = UpdateBusyInstaller();
                    // The batch completes only when no files are pending and no installers are
                    // running; errors do not stop it, they are only counted. Each file that was
                    // started then gets a validation file if it now exists locally, and a missing
                    // one is only logged.
                    if (_fileInfos.Count == 0 && _busyInstallers.Count == 0) {
                        Debug.Log("Error Count : " + error);
                        
                        foreach (FileInfo fileinfo in _execedFileInfos) {
                            Debug.Log("FileName:" + fileinfo.fileName + ", Path:" + fileinfo.localPath);
                            Debug.Log(fileinfo.fileName + " is Installed? :" + IsCriInstalled(fileinfo.fileName));
                            if (IsCriInstalled(fileinfo.fileName)) {
                                fileinfo.WriteValidateFile();
                            }
                            else {
                                Debug.Log("File Name : " + fileinfo.fileName +
                                          " could not install..., Status : " + status);
                                continue;
                            }
                        }
                        status = Status.Complete;
                        Debug.Log("Loader Status : " + status);
                        
                    } else {
                        ConsumeInstallQueue();
                    }
                    break;

                case Status.StopProcessing:
                    // The reset waits until every busy installer has reported Stop, Complete or
                    // Error and gone back to the idle queue. It then clears all lists, including
                    // the registrations.
                    if (_busyInstallers.Count == 0) {
                        _fileInfos.Clear();
                        _criFiles.Clear();
                        _info.Clear();
                        _execedFileInfos.Clear();
                        status = Status.Idle;
                    }
                    else {
                        // Stop is sent to every running installer on each Update until they report
                        // back; no refill happens in this state.
                        for (int i = 0; i < _busyInstallers.Count; i++) {
                            _busyInstallers[i].Stop();
                        }

                        UpdateBusyInstaller();
                    }
                    break;
            }
        }

        /// <summary>
        /// Walks the busy list in place. When an entry finishes it is removed, so the index stays
        /// put and the next entry slides into that slot; only Busy or unknown statuses advance the
        /// index. Each finished installer goes back to the idle queue and its status is recorded.
        /// The return value counts errors from this pass only, while ErrorCnt keeps the running
        /// total.
        /// </summary>
        int UpdateBusyInstaller() {
            int error = 0;
            int index = 0;
            while (index < _busyInstallers.Count) {
                var installer = _busyInstallers[index];
                var statusInfo = installer.GetStatusInfo();
                
                switch (statusInfo.status) {
                    case CriFsWebInstaller.Status.Complete:
                        installer.Stop();
                        _busyInstallers.RemoveAt(index);
                        _idleInstallers.Enqueue(installer);
                        _info.Add(statusInfo);
                        OnEachComplete();
                        break;
                    // A stopped installer is recycled without another Stop call and without
                    // counting or signalling anything.
                    case CriFsWebInstaller.Status.Stop:
                        _busyInstallers.RemoveAt(index);
                        _idleInstallers.Enqueue(installer);
                        _info.Add(statusInfo);
                        break;
                    case CriFsWebInstaller.Status.Error:
                        ErrorCnt++;
                        error++;
                        installer.Stop();
                        _busyInstallers.RemoveAt(index);
                        _idleInstallers.Enqueue(installer);
                        _info.Add(statusInfo);
                        break;
                    case CriFsWebInstaller.Status.Busy:
                        index++;
                        break;
                    default:
                        index++;
                        break;
                }
            }
            return error;
        }

        /// <summary>
        /// Pairs pending files with idle installers in FIFO order until either list runs out. For
        /// example, with four idle installers and six pending files, four copies start and two
        /// files wait for later Update calls.
        /// </summary>
        void ConsumeInstallQueue() {
            while (_idleInstallers.Count != 0) {
                if (_fileInfos.Count == 0) {
                    break;
                }
                var fileinfo = _fileInfos[0];
                _fileInfos.RemoveAt(0);
                _execedFileInfos.Add(fileinfo);
                
                var installer = _idleInstallers.Dequeue();
                installer.Copy(fileinfo.remotePath, fileinfo.destPath);
                _busyInstallers.Add(installer);
            }
        }
    }
}
