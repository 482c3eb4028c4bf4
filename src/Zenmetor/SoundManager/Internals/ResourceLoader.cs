/*
 * Loads through Unity's Resources behind an interface for SoundManager; a null type falls back to
 * the untyped load.
 */
using System;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public interface IResourceLoader
	{
		UnityEngine.Object Load(string path);
		UnityEngine.Object Load(string path, Type type);
	}

	public class ResourceLoader : IResourceLoader
	{
		public UnityEngine.Object Load(string path)
		{
			return Resources.Load(path);
		}

		public UnityEngine.Object Load(string path, Type type)
		{
			return type == null ? Resources.Load(path) : Resources.Load(path, type);
		}
	}
}
