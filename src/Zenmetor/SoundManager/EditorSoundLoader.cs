/*
 * Resource loader that asks the default ResourceLoader first and calls LoadFromPath only when that
 * returns null.
 */
using System;
using UnityEngine;
using Zenmetor.SoundManager.Internals;

namespace Zenmetor.SoundManager
{
	public class EditorSoundLoader : IResourceLoader
	{
		ResourceLoader _defaultLoader = new ResourceLoader();

		public UnityEngine.Object Load(string path)
		{
			// A null type is passed through to the default loader unchanged.
			return Load(path, null);
		}
		
		public UnityEngine.Object Load(string path, System.Type type)
		{
			// A non-null result here is returned at once, skipping the path lookup.
			UnityEngine.Object ret = _defaultLoader.Load(path, type);

			if (ret == null)
			{
				ret = LoadFromPath(path, type);
			}

			return ret;
		}

		UnityEngine.Object LoadFromPath(string path, Type type)
		{
			UnityEngine.Object ret = null;

			return ret;
		}
	}
}
