/*
 * Tracks each player's progress towards achievements. AchievementsData keeps one
 * AchievementProgress per achievement type, finds it by a linear search on Type(), and creates it
 * on first use through AchievementProgress.Create, which picks a subclass from the achievement's
 * Prop kind. Each subclass reads the raw event string differently in Update: Countable adds it to
 * a running total, Integer overwrites a stored value, and String collects distinct names in one
 * comma-separated string. GetPercentage then compares that progress with a target passed as a
 * string.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class AchievementProgress
	{		
		/// <summary>
		/// Create sets this after construction; the constructors do not, so an instance built
		/// directly keeps the enum's default type.
		/// </summary>
		public AchievementRef.Type _type;

		public AchievementProgress()
		{
		}

		public AchievementRef.Type Type()
		{
			return _type;
		}

		public static AchievementProgress Create(AchievementRef.Type achievementType)
		{
			// The achievement's Prop kind, not its type, decides the subclass; a Prop outside the
			// three cases leaves progress null, and Create returns null.
			AchievementRef.Prop paramType = AchievementRef.GetAchievementPropByType(achievementType);
			AchievementProgress progress = null;
			switch (paramType)
			{
			case AchievementRef.Prop.Countable:
				progress = new AchievementProgress_Countable();
				break;
			case AchievementRef.Prop.Integer:
				progress = new AchievementProgress_Integer();
				break;
			case AchievementRef.Prop.String:
				progress = new AchievementProgress_String();
				break;
			}
			if (progress != null)
			{
				progress._type = achievementType;
			}
			return progress;
		}

		/// <summary>
		/// The base implementation ignores the data; the subclasses parse it.
		/// </summary>
		public virtual void Update(string data)
		{
		}
		
		public virtual float GetPercentage(string achievementParameter)
		{
			return 0f;
		}
		
		/// <summary>
		/// Each subclass declares its own nested Logger that hides this one, so log lines carry the
		/// subclass's logger name.
		/// </summary>
		private class Logger: LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Achievements.AchievementProgress"); }
		}
	}

	[Serializable]
	public class AchievementProgress_Countable : AchievementProgress
	{
		public int _count;

		public AchievementProgress_Countable()
		{
		}
		
		public override void Update(string data)
		{
			// Accumulates: Update("3") then Update("2") leaves _count at 5; int.Parse throws
			// FormatException for non-numeric data.
			_count += int.Parse(data);
			Logger.Info("{0} -> updated, progress = {1}", Type(), _count);
		}
		
		public override float GetPercentage(string achievementParameter)
		{
			int count = int.Parse(achievementParameter);
			// The target comes from the parameter: with _count 5 and "10", 100*5/10 gives 50; the
			// result is not capped, so a _count of 15 gives 150.
			return ((100f * _count) / (count));
		}
		
		private class Logger: LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Achievements.AchievementProgress_Countable"); }
		}
	}

	[Serializable]
	public class AchievementProgress_Integer : AchievementProgress
	{
		public int _value;

		public AchievementProgress_Integer()
		{
		}

		public override void Update(string data)
		{
			// Replaces rather than adds, so only the last reported value counts.
			_value = int.Parse(data);
			Logger.Info("{0} -> updated, progress = {1}", Type(), _value);
		}
		
		public override float GetPercentage(string achievementParameter)
		{
			int count = int.Parse(achievementParameter);
			// Uses the same formula as the countable case: a _value of 7 against "20" gives 35.
			return ((100f * _value) / (count));
		}

		private class Logger: LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Achievements.AchievementProgress_Integer"); }
		}
	}

	[Serializable]
	public class AchievementProgress_String : AchievementProgress
	{
		/// <summary>
		/// Elements are joined and split with this exact two-character string, so a value
		/// containing ", " would come back as several elements.
		/// </summary>
		private const string SEPARATOR = ", ";
		public string _strings;
		/// <summary>
		/// Parsed view of _strings; _cacheValid must be cleared whenever _strings changes so that
		/// GetElements splits it again.
		/// </summary>
		private List<string> _cachedElements;
		private bool _cacheValid;

		public AchievementProgress_String()
		{
		}

		public override void Update(string data)
		{
			if (_strings == null)
			{
				_strings = data;
				_cacheValid = false;
			}
			else if (!ElementExist(data))
			{
				// Duplicates are dropped: after "a" then "b", _strings is "a, b", and a later "a"
				// changes nothing.
				_strings = _strings + SEPARATOR + data;
				_cacheValid = false;
			}
			Logger.Info("{0} -> updated, progress = {1}", Type(), _strings);
		}
		
		public override float GetPercentage(string achievementParameter)
		{
			// All or nothing: returns 100 once the named element has been recorded, otherwise 0.
			return (_strings != null && ElementExist(achievementParameter)) ? 100f : 0f;
		}
		
		private bool ElementExist(string element)
		{
			return GetElements().Contains(element);
		}
		
		private List<string> GetElements()
		{
			if (!_cacheValid)
			{
				string[] elements = _strings.Split(new [] {SEPARATOR}, StringSplitOptions.None);
				_cachedElements = new List<string>(elements);
				_cacheValid = true;
			}
			return _cachedElements;
		}
		
		private class Logger: LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Achievements.AchievementProgress_String"); }
		}
	}

	[Serializable]
	public class AchievementsData
	{
		[SerializeField]
		private List<AchievementProgress> _achievements = new List<AchievementProgress>();

		public AchievementsData()
		{
		}

		public AchievementProgress GetProgress(AchievementRef.Type achievementType)
		{
			return _achievements.Find(p => p.Type() == achievementType);
		}

		public AchievementProgress GetOrCreateProgress(AchievementRef.Type achievementType)
		{
			var progress = GetProgress(achievementType);
			if (progress == null)
			{
				progress = AchievementProgress.Create(achievementType);
				_achievements.Add(progress);
			}
			return progress;
		}

		public void ResetAll()
		{
			_achievements.Clear();
		}
	}
}
