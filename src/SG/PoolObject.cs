using UnityEngine;

namespace SG
{
	/// <summary>
	/// Attach this script to any prefab pool you wish to use
	/// to further configure your pool
	/// </summary>
	[AddComponentMenu("")]
	[DisallowMultipleComponent()]
	public class PoolObject : MonoBehaviour
	{
		/// <summary> name of the pool</summary>
		public string poolName;
		
		/// <summary> is the object pooled? </summary>
		public bool   isPooled       = false;
	}
}
