// Stand-in for the Unity engine: asset types (TextAsset, Sprite, Texture2D, AudioClip, AssetBundle).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];

        internal TextAsset() { }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    // Missing art is a blank placeholder.
    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public class Texture2D : Object
    {
        internal Texture2D() { }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }

    // An asset bundle holds no assets here except prefabs the host registered by name.
    public class AssetBundle : Object
    {
        internal AssetBundle() { }

        public AssetBundleRequest LoadAssetAsync(string name, System.Type type)
        {
            Object asset;
            if (!Host.Prefabs.TryGetValue(name, out asset) || !type.IsInstanceOfType(asset)) asset = null;
            return new AssetBundleRequest(asset);
        }

        /// <summary>
        /// The argument is ignored and the bundle only counts as destroyed; in Unity, passing true
        /// also unloads the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object m_asset;
        internal AssetBundleRequest(Object asset) { m_asset = asset; m_done = true; }
        public Object asset { get { return m_asset; } }
    }
}
