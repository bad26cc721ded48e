/*
 * Plays clips from Resources/Sounds through AudioSources on one GameObject that is made on first
 * use and kept across scene loads. One shared source plays one-shot effects, and each music name
 * gets its own source, reused on later calls. A missing clip is replaced by an empty one-sample
 * clip made in code. A fading stop tweens the volume to 0 over one second, stops the source at the
 * end and ids the tween with the source.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Alpha
{
	public static class APSound
	{
		private static GameObject root;
		private static AudioSource effect;
		private static Dictionary<string, AudioSource> bgms = new Dictionary<string, AudioSource>();

		public static void Play(string name)
		{
			Source(null).PlayOneShot(Clip(name));
		}

		public static void PlayBGM(string name, float volume, bool loop)
		{
			AudioSource source = Source(name);
			// Kills a fade from StopBGM, which would otherwise keep lowering this volume and then
			// stop the new clip.
			DOTween.Kill(source);
			source.clip = Clip(name);
			source.volume = volume;
			source.loop = loop;
			source.Play();
		}

		public static void StopBGM(string name, bool fade)
		{
			AudioSource source = Source(name);
			if (fade)
			{
				DOTween.To(() => source.volume, (v) => source.volume = v, 0f, 1f).OnComplete(source.Stop).SetId(source);
			}
			else
			{
				source.Stop();
			}
		}

		private static AudioClip Clip(string name)
		{
			AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
			if (clip == null)
			{
				clip = AudioClip.Create(name, 1, 1, 44100, false);
			}
			return clip;
		}

		private static AudioSource Source(string bgm)
		{
			if (root == null)
			{
				root = new GameObject("APSound");
				Object.DontDestroyOnLoad(root);
				effect = root.AddComponent<AudioSource>();
			}
			if (bgm == null)
			{
				return effect;
			}
			if (!bgms.ContainsKey(bgm))
			{
				bgms.Add(bgm, root.AddComponent<AudioSource>());
			}
			return bgms[bgm];
		}
	}
}
