/*
 * Keeps achievement progress as a single JSON string under a fixed PlayerPrefs key. The data is
 * loaded lazily on first use, and every Store or Reset writes the whole object back. Read and
 * write errors are logged and not rethrown.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System;
using Zenmetor.JSON;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsModel_PlayerPrefs : IAchievementsModel
	{
		private const string		KEY = "AchievementsModel_PlayerPrefs";
		private AchievementsData 	_data;

		public AchievementsModel_PlayerPrefs()
		{
			_data = null;
		}
		
		public void Store(AchievementRef.Type type, string data)
		{
			// GetOrCreateProgress lets Store work for a type that has no progress yet.
			AchievementProgress _progress = GetAchievementsData().GetOrCreateProgress(type);
			_progress.Update(data);
			SaveAchievementsData();
		}
		
		public AchievementProgress GetProgress(AchievementRef.Type type)
		{
			return GetAchievementsData().GetProgress(type);
		}
		
		public void Reset()
		{
			_data = new AchievementsData();
			SaveAchievementsData();
		}
		
		private AchievementsData GetAchievementsData()
		{
			if(_data==null)
			{
				_data = LoadDataFromPlayerPrefs(KEY);
				
				// Both a missing key and a value that fails to decode end up here. The fresh data
				// is saved at once, replacing the stored text.
				if(_data==null)
				{
					_data = new AchievementsData();
					SaveAchievementsData();
				}
			}
			return _data;
		}
		
		private void SaveAchievementsData()
		{
			SaveDataToPlayerPrefs(_data, KEY);
		}
		
		private static AchievementsData LoadDataFromPlayerPrefs( string key )
		{
			AchievementsData data = null;
			
			try
			{
				if( PlayerPrefs.HasKey( key ) )
				{
					string text = PlayerPrefs.GetString( key );
					data = JSONCodec.Decode<AchievementsData>( text );
				}
			}
			catch(Exception)
			{
				Services.Achievements.Logger.Error( "Exception reading AchievementsData from PlayerPrefs" );
			}
			return data;
		}
		
		private void SaveDataToPlayerPrefs( AchievementsData data, string key )
		{
			try
			{
				string text = JSONCodec.Encode( data, true );
				PlayerPrefs.SetString( key , text );
			}
			catch(Exception)
			{
				Services.Achievements.Logger.Error( "Exception writing AchievementsData to PlayerPrefs" );
			}
		}
	}
}
