/*
 * Plays a list of clips one after another on audioSource, awaiting each clip before starting the
 * next.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace RootScene
{
public class SoundQueueAsync : MonoBehaviour {

	public AudioSource audioSource;//自己的AudioSource
	public List<AudioClip> audioClips;//自己的audioClip
	public System.Action cb;
	// Use this for initialization
	void Start()
	{
	}
	/// <summary>
	/// Null entries in insert are dropped first. Each null slot in audioClips then takes the next
	/// insert clip, and any leftovers are appended: [A, null, B] with [X, Y, Z] plays A, X, B, Y,
	/// Z.
	/// </summary>
	public async Task WaitPlay(List<AudioClip> insert = null)
	{
		List<AudioClip> allClips = new List<AudioClip>();
		if(insert != null)
		{
			insert = insert.FindAll(e=>e!=null).ToList();
			foreach(AudioClip i in insert){
				Debug.Log(i);
			}
		}
		else
		{
			insert = new List<AudioClip>();
		}
		if(audioClips != null)
		{
			for (int i = 0; i < audioClips.Count; i++)
			{
				AudioClip clip = audioClips[i];
				if (clip == null && insert.Count > 0)
				{
					clip = insert[0];
					insert.RemoveAt(0);
				}
				allClips.Add(clip);
			}
			allClips = allClips.Concat(insert).ToList();
		}
		else
		{
			// With no audioClips, only the non-null insert clips play.
			allClips = insert;
		}
		foreach (AudioClip i in allClips)
		{
			// 唱
			audioSource.clip = i;
			await audioSource.WaitPlay();
		}
		
	}
	// Update is called once per frame
	void Update()
	{
	}
}
}
