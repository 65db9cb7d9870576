/*
 * Plays the survivor's sounds through three audio sources and runs timed dialogue with subtitles.
 * A footstep takes its clip from the surface hit by a short downward ray, or from a fallback
 * descriptor's lists. One-shot effects go through the damage source. DialoguePlay starts a single
 * coroutine that walks a clip's lines, playing each voice clip and showing its subtitle;
 * DialogueCancel ends it either after the current line or at once. The coroutine handle and the
 * cancel flag are the state these methods share.
 */
using MelleLio.Engine.Localization;
using MelleLio.Game.Mechanics.Surfaces;
using Sirenix.OdinInspector;
using System.Collections;
using TMPro;
using UnityEngine;

namespace MelleLio.Game.Survivor.Audio
{
    [RequireComponent(typeof(SurvivorCore))]
    public class SurvivorAudio : SerializedMonoBehaviour
    {
        /// <summary>
        /// Cached by the Instance getter after its first scene search; null until then.
        /// </summary>
        private static SurvivorAudio instance;

        /// <summary>
        /// Language key handed to each dialogue line to pick its voice clip.
        /// </summary>
        public string AudioLang { get; set; } = "en";
        [SerializeField]
        private LayerMask footstepsLayerMask = default;

        [Header("Component Settings")]
        [SerializeField]
        private AudioSource footAudioSource = null;
        [SerializeField]
        private AudioSource headAudioSource = null;
        [SerializeField]
        private AudioSource damageAudioSource = null;
        [SerializeField]
        private TextMeshProUGUI uiSubtitle = null;

        [Header("Fallback Settings")]
        [SerializeField]
        private HardSurfaceDescriptor surfaceFallbackDescriptor = null;

        public static SurvivorAudio Instance
        {
            get
            {
                // The scene is searched only while nothing is cached, so later reads are cheap;
                // the result stays null if no SurvivorAudio exists.
                if (instance == null)
				{
					instance = FindObjectOfType<SurvivorAudio>();
				}
				return instance;
			}
		}
		
		public AudioSource FootAudioSource { get => footAudioSource; }
		public AudioSource HeadAudioSource { get => headAudioSource; }
		public AudioSource DamageAudioSource { get => damageAudioSource; }
		public TextMeshProUGUI SubtitleUI { get => uiSubtitle; }
		public bool SubtitleAllowed { get; set; }
		
		/// <summary>
		/// Non-null while a dialogue routine runs; DialoguePlay refuses to start another unless
		/// forced.
		/// </summary>
		private Coroutine DialogueCoroutine { get; set; }
		private bool DialogueCoroutineCancel { get; set; }
		
		public void WalkstepPlay(bool running = false)
		{
			RaycastHit hit;
		
			// The ray starts 0.1 above the pivot and reaches 1 unit down, so only ground within
			// 0.9 below the feet counts; with no hit nothing plays at all.
			if (Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 1f, footstepsLayerMask))
			{
				HardSurfaceInstance surface = hit.transform.GetComponent<HardSurfaceInstance>();
		
				if (surface != null)
				{
					AudioClip surfaceSample = surface.GetAudioFootstepClip(hit.point, running);
		
					if (surfaceSample != null)
					{
						FootAudioSource.clip = surfaceSample;
						FootAudioSource.Play();
						return;
					}
				}
		
				// Reached when the hit object has no surface component or its surface returned no
				// clip.
				var fallbackList = running ? surfaceFallbackDescriptor.RunstepClips : surfaceFallbackDescriptor.FootstepsClips;
				if (fallbackList.Count < 1) { return; }
		
				// The integer upper bound is exclusive, so with 4 clips the index runs 0 to 3.
				int index = Random.Range(0, fallbackList.Count);
				FootAudioSource.clip = fallbackList[index];
				FootAudioSource.Play();
			}
		}
		
		public void GenericPlay(AudioClip customClip, bool randomPitch = false)
		{
			if (customClip == null) { return; }
		
			// Stopping first cuts off the previous effect, so effects on this source do not pile
			// up.
			if (DamageAudioSource.isPlaying)
			{
				DamageAudioSource.Stop();
			}
		
			if (randomPitch)
			{
				// Shifts pitch by up to 10% either way; the else branch restores 1 so a random
				// pitch does not carry over to the next call.
				damageAudioSource.pitch = Random.Range(0.9f, 1.1f);
			}
			else
			{
				damageAudioSource.pitch = 1f;
			}
		
			DamageAudioSource.PlayOneShot(customClip);
		}
		
		public void DialoguePlay(DialogueClip subtitleSequence, bool forcePlay = false)
		{
			if (subtitleSequence == null) { return; }
			// A forced call stops any running dialogue first; otherwise a running dialogue wins
			// and the new one is dropped.
			if (forcePlay) { DialogueForceStop(); }
			else if (DialogueCoroutine != null) { return; }
		
			DialogueCoroutine = StartCoroutine(DialogueRoutine(subtitleSequence));
			// The flag is read only after the routine's first wait, so clearing it here still
			// takes effect for the new routine.
			DialogueCoroutineCancel = false;
		}
		
		public void DialogueCancel(bool forceStop = false)
		{
			if (forceStop)
			{
				DialogueForceStop();
			}
			else
			{
				DialogueCoroutineCancel = true;
			}
		}
		
		private IEnumerator DialogueRoutine(DialogueClip dialogueSequence)
		{
			if (dialogueSequence != null)
			{
				foreach (DialogueLine s in dialogueSequence.subtitleLines)
				{
					if (HeadAudioSource.isPlaying)
					{
						HeadAudioSource.Stop();
					}
		
					var langClip = s.GetClipForLang(AudioLang);
		
					if (langClip != null && langClip.audioClipData)
					{
						HeadAudioSource.PlayOneShot(langClip.audioClipData, langClip.volumeMultiplier);
					}
		
					if (SubtitleAllowed && !string.IsNullOrEmpty(s.stringLocaleId))
					{
						SubtitleUI.text = LocalizationManager.GetString(s.stringLocaleId);
					}
		
					// Each line holds for its clip length plus 0.8 s, e.g. a 2.5 s clip holds 3.3
					// s; lines without audio hold 3.8 s.
					if (langClip != null && langClip.audioClipData)
					{
						yield return new WaitForSeconds(langClip.audioClipData.length + 0.8f);
					}
					else
					{
						yield return new WaitForSeconds(3.8f);
					}
		
					// Checked after the wait, so a soft cancel lets the current line finish before
					// the loop stops.
					if (DialogueCoroutineCancel)
					{
						break;
					}
				}
			}
		
			// The subtitle and handle are cleared both on a normal end and on a soft cancel.
			SubtitleUI.text = string.Empty;
			DialogueCoroutine = null;
		}
		
		private void DialogueForceStop()
		{
			// Does nothing when no dialogue is running.
			if (DialogueCoroutine == null) { return; }
		
			StopCoroutine(DialogueCoroutine);
			HeadAudioSource.Stop();
			SubtitleUI.text = string.Empty;
			DialogueCoroutine = null;
		}
		
		/// <summary>
		/// Odin inspector button for trying out a dialogue clip without forcing it.
		/// </summary>
		[Button]
		private void TestPlay(DialogueClip seq)
		{
			DialoguePlay(seq, false);
		}
	}
}
