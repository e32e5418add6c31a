/*
 * Defines load operations that a Unity coroutine can yield on. The base class implements
 * IEnumerator so that MoveNext keeps the coroutine waiting until the subclass reports IsDone, and
 * Current is always null. In the shown subclasses, Update returns false once no more polling is
 * needed. The simulation variant wraps an object that is already available and is done at once.
 * The manifest operation polls its request and, when the request finishes, publishes the loaded
 * manifest through a static property on AssetBundleManager.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true while the operation is unfinished, so a coroutine yielding this object
        /// resumes each frame until IsDone becomes true.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        abstract public bool Update();

        abstract public bool IsDone();
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            // The `as` cast yields null when the simulated object is not a T, rather than
            // throwing.
            return m_SimulatedObject as T;
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    // Load AssetBundleManifest.
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
            : base(bundleName, assetName, type)
        {
        }

        public override bool Update()
        {
            base.Update();

            if (m_Request != null && m_Request.isDone)
            {
                // The manifest is published only after the request reports isDone; returning false
                // tells the caller that no further updates are needed.
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else
                return true;
        }
    }
}
