/*
 * Persistent object, found or created on first use, that runs per-frame callbacks and forwards
 * modal dialog calls to a ModalDialogsParent in the scene. Instance returns the cached object,
 * else one already in the scene, else a new one that is kept across scene loads.
 */
using System;
using System.Collections.Generic;
using Zenmetor.SoundManager;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Zenmetor.ContractKiller3
{
	public class Singleton : MonoBehaviour
	{
		private const string OBJECT_NAME = "Singleton";
		
		private static Singleton _instance = null;
		private ModalDialogsParent _dialogs;
		private List<Func<bool>> _onUpdateFuncs = new List<Func<bool>>();
		
		public static Singleton Instance
		{
			get
			{
				if (_instance != null)
				{
					return _instance;
				}
				
				UnityEngine.Object instanceAsObject = FindObjectOfType(typeof(Singleton));
				if (instanceAsObject != null)
				{
					_instance = instanceAsObject as Singleton;
					return _instance;
				}
				
				_instance = new GameObject(OBJECT_NAME).AddComponent<Singleton>();
				DontDestroyOnLoad(_instance.gameObject);

				return _instance;
			}
		}
		
		private void Awake()
		{
			// Sets up the sound manager whenever a Singleton wakes.
			SoundManager.SoundManager.Init();
		}
		
		private void Update()
		{
			// Each function runs once per frame until it returns true, and is then dropped.
			_onUpdateFuncs.RemoveAll(f => f());
		}
		
		private void OnLevelWasLoaded(int level)
		{
			if (_dialogs != null)
			{
				// After this, Unity's destroyed-object check makes _dialogs read as null, so the
				// next dialog call searches again.
				DestroyImmediate(_dialogs.gameObject);
			}
		}
		
		public void AddUpdateFunc(Func<bool> func)
		{
			_onUpdateFuncs.Add(func);
		}

		public bool AreAnyDialogs()
		{
			return _dialogs != null && _dialogs.AreAny;
		}
		
		public void AddDialog(ModalDialog dialog)
		{
			ValidateDialogs();
			if (_dialogs != null)
				_dialogs.Add(dialog);
		}
		
		public void ShowDialog(ModalDialog dialog)
		{
			ValidateDialogs();
			if (_dialogs != null)
				_dialogs.Show(dialog);
		}
		
		public void HideDialog(ModalDialog dialog)
		{
			ValidateDialogs();
			if (_dialogs != null)
				_dialogs.Hide(dialog);
		}
		
		public void RemoveDialog(ModalDialog dialog)
		{
			ValidateDialogs();
			if (_dialogs != null)
				_dialogs.Remove(dialog);
		}
		
		private void ValidateDialogs()
		{
			// Searches only while unset; if no parent exists, the dialog calls do nothing.
			if (_dialogs == null)
				_dialogs = Utils.FindObjectOfType<ModalDialogsParent>();
		}
	}
}
