/*
 * Keeps one screen-overlay canvas alive across scenes and raises a static event, with the screen
 * size, whenever the screen switches between portrait and landscape. Instance finds an existing
 * observer or builds one on a new GameObject. Because the canvas resizes with the screen,
 * OnRectTransformDimensionsChange fires and compares width and height against the last known
 * orientation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Alpha
{
	[RequireComponent(typeof(Canvas))]
	public class OrientationObserver : UIBehaviour
	{
		public enum ORIENTATION
		{
			Portrait,
			Landscape
		}

		public static event Action<ORIENTATION, Vector2> OnChangedOrientation;
		public static bool Enabled
		{
			// Reading or setting Enabled goes through Instance, so it creates the observer if none
			// exists yet.
			get { return Instance.gameObject.activeSelf; }
			set { Instance.gameObject.SetActive(value); }
		}

		public ORIENTATION Orientation { get; private set; }

		private static bool applicationIsQuitting = false;
		private static object _lock = new object();
		private static OrientationObserver _instance = null;
		public static OrientationObserver Instance
		{
			get
			{
				if (applicationIsQuitting) {
					Debug.LogWarning("[OrientationObserver] Instance : Already destroyed on application quit.");
					return null;
				}

				lock (_lock) {
					if (_instance == null) {
						_instance = (OrientationObserver)FindObjectOfType(typeof(OrientationObserver));
						if (FindObjectsOfType(typeof(OrientationObserver)).Length > 1) {
							Debug.LogError("[OrientationObserver] Instance : There should never be more than 1 singleton!");
							return _instance;
						}

						if (_instance == null) {
							var singleton = new GameObject();
							singleton.name = "[ORIENTATION_OBSERVER]";
							_instance = singleton.AddComponent<OrientationObserver>();
							DontDestroyOnLoad(singleton);
							Debug.Log ("[OrientationObserver] Instance : GameObject created for singleton.");
						}
						else {
							Debug.Log ("[OrientationObserver] Instance : Using instance already created" + _instance.gameObject.name);
						}
					}
					return _instance;
				}
			}
		}

		protected override void Awake()
		{
			GetComponent<RectTransform>().hideFlags = HideFlags.HideInInspector;
			Canvas canvas = GetComponent<Canvas>();
			canvas.hideFlags = HideFlags.HideInInspector;
			// Screen-space overlay makes the rect match the screen, so resizes and rotations reach
			// OnRectTransformDimensionsChange.
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;

			// A square screen counts as landscape, because only a width strictly below the height
			// means portrait.
			Orientation = Screen.width < Screen.height ? ORIENTATION.Portrait : ORIENTATION.Landscape;
		}

		protected override void OnRectTransformDimensionsChange()
		{
			if (Screen.width < Screen.height) {
				// Returns early when the orientation is unchanged, so plain resizes raise no
				// event.
				if (Orientation == ORIENTATION.Portrait) return;
				Orientation = ORIENTATION.Portrait;
			}
			else {
				if (Orientation == ORIENTATION.Landscape) return;
				Orientation = ORIENTATION.Landscape;
			}

			if (OnChangedOrientation != null) {
				OnChangedOrientation(Orientation, new Vector2(Screen.width, Screen.height));
			}
		}

		protected override void OnDestroy()
		{
			// From here on, Instance returns null instead of finding or creating an observer.
			applicationIsQuitting = true;
		}
	}
}
