using UnityEngine;

namespace Britero
{
	/// <summary>
	/// Scene object that hosts coroutines which must outlive the screens.
	/// </summary>
	public class Engine : MonoBehaviour
	{
		public static Engine Instance { get; private set; }

		void Awake()
		{
			Instance = this;
		}
	}
}
