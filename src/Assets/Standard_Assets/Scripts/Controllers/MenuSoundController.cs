/*
 * Plays menu sounds. Each AudioType value indexes its clip, which plays on the first idle source
 * of a small pool. The menu music starts in Start. Mini-game music can stop at once or fade over
 * one second.
 */
using System.Collections;
using UnityEngine;

public enum AudioType {
	UI_CLICK, UI_PURCHASE, UI_SPRAY, UI_WRENCH, UI_STICKER, UI_MINIGAMETICK, UI_SMALL_WIN, UI_MEDIUM_WIN,
	UI_BIG_WIN, UI_TICKET_SMALL, UI_TICKET_BIG, UI_CAR_WIN, UI_TIRE_WIN
}

public class MenuSoundController : MonoBehaviour {
	public AudioClip[] clips;
	public AudioSource[] pool;
	public AudioSource menuMusic;
	public AudioSource miniGameMusic;

	static MenuSoundController _instance;
	public static MenuSoundController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MenuSoundController>();
			}
			return _instance;
		}
	}

	void Start() {
		startMenuMusic();
	}

	// Plays the type's clip on the first source of the pool that is free.
	public void playFromPool(AudioType type) {
		foreach (AudioSource source in pool) {
			if (!source.isPlaying) {
				// The index is the enum value, so clips must list one clip per AudioType in
				// declaration order.
				source.clip = clips[(int)type];
				source.Play();
				return;
			}
		}
	}

	public static void startMenuMusic() {
		instance.menuMusic.Play();
	}

	public static void stopMenuMusic() {
		instance.menuMusic.Stop();
	}

	public static void startMiniGameMusic() {
		// The volume is reset because a fade leaves it near 0.
		instance.miniGameMusic.volume = 1;
		instance.miniGameMusic.Play();
	}

	public static void stopMiniGameMusic(bool fade) {
		if (fade) {
			instance.StartCoroutine(instance.fadeOut(instance.miniGameMusic));
		} else {
			instance.miniGameMusic.Stop();
		}
	}

	IEnumerator fadeOut(AudioSource source) {
		float start = Time.time;
		while (Time.time < start + 1) {
			// Volume falls linearly from 1 to 0 over one second. For example it is 0.75 at 0.25 s,
			// and the source stops after the loop.
			source.volume = 1 - (Time.time - start);
			yield return null;
		}
		source.Stop();
	}
}
