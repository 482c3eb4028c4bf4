/*
 * Base of the data records: an id, a class name and the IReference the record belongs to. Records
 * sort by id. The protected GetOverrideOrDefault overloads pass this record's id to the reference,
 * so a subclass can read an overridden value for a property with its own field as the fallback.
 * CacheReference must run before any of them, since they all go through reference.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
    public class EntityRef : System.IComparable
    {
        public string id;
        public string refClass;
        public IReference reference;

        public virtual int CompareTo(object another)
        {
            // Anything that is not an EntityRef, including null, compares equal (0). Otherwise ids
            // are compared with string CompareTo, which throws if this id is null.
            EntityRef data = another as EntityRef;
            if (data == null)
                return 0;
            return id.CompareTo(data.id);
        }

        protected string GetOverrideOrDefault(string propertyName, string defaultValue)
        {
            return reference.GetOverrideOrDefault(id, propertyName, defaultValue);
        }

        protected int GetOverrideOrDefault(string propertyName, int defaultValue)
        {
            return reference.GetOverrideOrDefault(id, propertyName, defaultValue);
        }

        protected float GetOverrideOrDefault(string propertyName, float defaultValue)
        {
            return reference.GetOverrideOrDefault(id, propertyName, defaultValue);
        }

        protected bool GetOverrideOrDefault(string propertyName, bool defaultValue)
        {
            return reference.GetOverrideOrDefault(id, propertyName, defaultValue);
        }

        protected DateTime GetOverrideOrDefault(string propertyName, DateTime defaultValue)
        {
            return reference.GetOverrideOrDefault(id, propertyName, defaultValue);
        }

        protected System.Collections.Generic.List<string> GetOverrideOrDefault(string propertyName, System.Collections.Generic.List<string> defaultValue)
        {
            return reference.GetOverrideOrDefault(id, propertyName, defaultValue);
        }

        public virtual void CacheReference(IReference iReference)
        {
            reference = iReference;
        }
    }
}
