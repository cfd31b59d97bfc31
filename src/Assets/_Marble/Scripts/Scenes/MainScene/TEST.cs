/*
 * Plain holder of two public audio clip lists, both empty when an instance is created.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Marble.Scripts.Scenes.MainScene
{
	class TEST
	{
		public List<AudioClip> SkillLaunch = new List<AudioClip>();
		public List<AudioClip> Attack = new List<AudioClip>();
	}
}
