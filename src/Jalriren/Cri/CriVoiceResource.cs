/*
 * Builds the matching remote URL and local path for each CRI file, and records a validation hash
 * after download. PathInfo places both under "cridata/<platform>/", resolved against the remote
 * host and CriWare's install target path, and creates the local directory when it is missing.
 * FileInfo captures those paths for one file name and, depending on its type, writes either an MD5
 * file or a Hash128 record.
 */
namespace Jalriren.Cri {
    using System;
    using System.IO;
    using UnityEngine;

    public class PathInfo {
        const string CRI_DIR_PATH = "cridata/";

        Uri _remoteCriUri;
        string _localCriPath;

        public PathInfo(Uri remoteHost) {
            var remoteTargetPath = CRI_DIR_PATH + PlatformUtil.GetPlatformForCriAdx() + "/";
            // Uri resolution keeps the trailing slash of the relative path, so RemoteCriPath adds
            // file names inside the platform directory instead of replacing its last segment. For
            // a host ending in "/" and file "a.acb", the result is <host>cridata/<platform>/a.acb.
            _remoteCriUri = new Uri(remoteHost, remoteTargetPath);
            _localCriPath = SetupLocalPath(remoteTargetPath);
        }

        static string SetupLocalPath(string targetPath) {
            string dirPath = Path.Combine(CriWare.installTargetPath, targetPath);
            if (!Directory.Exists(dirPath)) {
                Directory.CreateDirectory(dirPath);
            }
            return dirPath;
        }

        public string LocalCriPath{
            get { return _localCriPath; }
        }

        public string LocalCriFilePath(string fileName) {
            return Path.Combine(_localCriPath, fileName);
        }

        public string RemoteCriPath(string fileName) {
            Uri uri = new Uri(_remoteCriUri, fileName);
            return uri.AbsoluteUri;
        }

        public string CriFilePath(string fileName) {
            return LocalCriFilePath(fileName);
        }
    }

    public class FileInfo {
        
        public enum Type {
            CRI,
            AssetBundle,
        }

        public string fileName;
        public string localPath;
        public string destPath;
        public string remotePath;
        public Hash128 hash128;
        public Type type;
        
        /// <summary>
        /// Every FileInfo built here is typed CRI, so WriteValidateFile takes the MD5 branch; this
        /// constructor leaves hash128 unset.
        /// </summary>
        public FileInfo(PathInfo pathInfo, string name) {
            fileName = name;
            remotePath = pathInfo.RemoteCriPath(fileName);
            localPath = pathInfo.LocalCriPath;
            destPath = pathInfo.LocalCriFilePath(fileName);
            type = Type.CRI;
        }

        public void WriteValidateFile() {
            switch (type) {
                case Type.CRI:
                    HashUtil.WriteMd5File(localPath, fileName);
                    break;
                case Type.AssetBundle:
                    HashUtil.WriteHash128(localPath, fileName, hash128);
                    break;
            }
        }
    }
}
