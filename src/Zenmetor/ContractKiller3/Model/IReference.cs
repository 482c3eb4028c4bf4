/*
 * Read interface over reference data: typed lookups by id, scalar values by id, and per-property
 * override lookups that take a default and can report the patch behind an override.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public interface IReference
    {
        T Get<T>(string id) where T : class;
        T Find<T>(string id) where T : class;
        List<T> GetAll<T>() where T : class;
        List<string> GetAllIds<T>() where T : class;

        string GetString(string id);
        int GetInt(string id);
        int GetIntOrDefault(string id, int defaultValue);
        float GetFloat(string id);

        string GetOverrideOrDefault(string id, string propertyName, string defaultValue);
        int GetOverrideOrDefault(string id, string propertyName, int defaultValue);
        float GetOverrideOrDefault(string id, string propertyName, float defaultValue);
        bool GetOverrideOrDefault(string id, string propertyName, bool defaultValue);
        DateTime GetOverrideOrDefault(string id, string propertyName, DateTime defaultValue);
        List<string> GetOverrideOrDefault(string id, string propertyName, List<string> defaultValue);
        /// <summary>
        /// Returns an OngoingPatch, which pairs the matching patch with its active time range.
        /// </summary>
        PatchingSchedule.OngoingPatch GetPatchForProperty(string id, string propertyName);
    }
}
