/*
 * Loads reference entities from an XML document of tables and rows and serves them by id or by
 * type. ParseTables resolves each table's class attribute to a concrete EntityRef subtype found by
 * reflection. It creates one instance per row and fills its public fields or settable properties
 * from the row's attributes and child elements through Convert. postLoadProcess hands this
 * Reference to every entity, so it belongs after all tables are parsed. A patching schedule holds
 * time-bound property overrides: GetOverrideOrDefault reads the patch active at the current time
 * and converts its text. RefreshEntities checks the patches against entity members and then
 * refreshes overridable entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    public class Reference : IReference
    {
        /// <summary>
        /// Maps a simple class name, without namespace, to a concrete EntityRef type. It is built
        /// once on first lookup and shared by all instances; if two types share a Name, the one
        /// enumerated last wins.
        /// </summary>
        private static Dictionary<string, Type> _refTypes;

        /// <summary>
        /// Holds every entity in parse order across all tables; GetAll and GetAllIds return items
        /// in this order.
        /// </summary>
        private readonly List<EntityRef> _entities = new List<EntityRef>();
        /// <summary>
        /// Ids are unique across all tables and all ParseTables calls, not per table.
        /// </summary>
        private readonly Dictionary<string, EntityRef> _byId = new Dictionary<string, EntityRef>();
        /// <summary>
        /// Lazy cache of per-type lists; each value is built as a List&lt;T&gt; for its key, which
        /// the cast in GetAll relies on.
        /// </summary>
        private readonly Dictionary<Type, IList> _byType = new Dictionary<Type, IList>();

        /// <summary>
        /// ParsePatchingSchedule replaces this object wholesale; overrides are looked up in it at
        /// call time.
        /// </summary>
        public PatchingSchedule patchingSchedule = new PatchingSchedule();

        /// <summary>
        /// Attributes are applied before child elements. A child element naming a List&lt;&gt;
        /// member appends to the list parsed from an attribute; for other members it replaces the
        /// attribute's value. For example, tags="x, y" followed by &lt;tags&gt;z&lt;/tags&gt; gives
        /// [x, y, z].
        /// </summary>
        public void ParseTables(Stream stream)
        {
            foreach (XElement table in XDocument.Load(stream).Root.Elements("table"))
            {
                string className = (string)table.Attribute("class");
                Type type = GetRefType(className);
                foreach (XElement row in table.Elements("row"))
                {
                    EntityRef entity = (EntityRef)Activator.CreateInstance(type);
                    // Records the table's class name on each entity.
                    entity.refClass = className;
                    foreach (XAttribute attribute in row.Attributes())
                    {
                        SetMember(entity, attribute.Name.LocalName, attribute.Value, false);
                    }
                    foreach (XElement element in row.Elements())
                    {
                        SetMember(entity, element.Name.LocalName, element.Value, true);
                    }
                    // The id may come from an attribute or an element; it is checked only after
                    // all members are filled.
                    Assertion.Check(!string.IsNullOrEmpty(entity.id), "Row without id in table {0}", className);
                    Assertion.Check(!_byId.ContainsKey(entity.id), "Duplicate reference id \"{0}\"", entity.id);
                    _byId[entity.id] = entity;
                    _entities.Add(entity);
                }
            }
            // Clearing the cache makes the next GetAll rebuild its lists so they include the rows
            // just added.
            _byType.Clear();
        }

        /// <summary>
        /// Each entity's CacheReference receives this Reference, so call this after every table has
        /// been parsed.
        /// </summary>
        public void postLoadProcess()
        {
            foreach (EntityRef entity in _entities)
            {
                entity.CacheReference(this);
            }
        }

        /// <summary>
        /// Replaces the whole schedule; patches parsed earlier are dropped.
        /// </summary>
        public void ParsePatchingSchedule(Stream stream)
        {
            patchingSchedule = PatchingSchedule.Parse(stream);
        }

        /// <summary>
        /// Patches whose id matches no entity are skipped. For the rest, each property must name a
        /// public field or settable property of the entity's type, and its text must convert to
        /// that member's type. Afterwards, every entity implementing IOverridableRef gets Refresh.
        /// </summary>
        public void RefreshEntities()
        {
            foreach (PatchingSchedule.Patch patch in patchingSchedule.patches)
            {
                EntityRef entity = Get<EntityRef>(patch.id);
                if (entity == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, string> property in patch.properties)
                {
                    Type memberType = GetMemberType(entity.GetType(), property.Key);
                    Assertion.Check(memberType != null, "Override of unknown property {0}.{1}", patch.id, property.Key);
                    Convert(property.Value, memberType);
                }
            }
            foreach (IOverridableRef entity in _entities.OfType<IOverridableRef>())
            {
                entity.Refresh();
            }
        }

        /// <summary>
        /// A null or unknown id gives null. A known id whose entity is not a T fails the assertion,
        /// unlike Find.
        /// </summary>
        public T Get<T>(string id) where T : class
        {
            EntityRef entity = null;
            if (id == null || !_byId.TryGetValue(id, out entity))
            {
                return null;
            }
            T result = entity as T;
            Assertion.Check(result != null, "Reference entity \"{0}\" is {1}, not {2}", id, entity.GetType().Name, typeof(T).Name);
            return result;
        }

        /// <summary>
        /// Lenient lookup: gives null for a null id, an unknown id or an entity of another type,
        /// without any assertion.
        /// </summary>
        public T Find<T>(string id) where T : class
        {
            EntityRef entity = null;
            return id != null && _byId.TryGetValue(id, out entity) ? entity as T : null;
        }

        /// <summary>
        /// The first call for a given T scans all entities and caches the result; an interface T
        /// collects every implementer. Each call returns a fresh copy, so callers can change it
        /// without touching the cache.
        /// </summary>
        public List<T> GetAll<T>() where T : class
        {
            IList all;
            if (!_byType.TryGetValue(typeof(T), out all))
            {
                all = _entities.OfType<T>().ToList();
                _byType[typeof(T)] = all;
            }
            return new List<T>((List<T>)all);
        }

        public List<string> GetAllIds<T>() where T : class
        {
            // The cast to EntityRef holds, because every item comes from _entities.
            return GetAll<T>().ConvertAll(e => (e as EntityRef).id);
        }

        /// <summary>
        /// The typed getters pass this Reference to RefUtils, which does the lookup and conversion.
        /// </summary>
        public string GetString(string id)
        {
            return RefUtils.GetString(this, id);
        }

        public int GetInt(string id)
        {
            return RefUtils.GetInt(this, id);
        }

        public int GetIntOrDefault(string id, int defaultValue)
        {
            return RefUtils.GetIntOrDefault(this, id, defaultValue);
        }

        public float GetFloat(string id)
        {
            return RefUtils.GetFloat(this, id);
        }

        /// <summary>
        /// Each overload returns the value of the patch active now for id and property, converted
        /// to the overload's type, or defaultValue when no patch is ongoing. For example, patch
        /// text " 5 " becomes 5 for int, and "a, b,,c" becomes [a, b, c] for List&lt;string&gt;.
        /// </summary>
        public string GetOverrideOrDefault(string id, string propertyName, string defaultValue)
        {
            return GetOverride(id, propertyName, defaultValue);
        }

        public int GetOverrideOrDefault(string id, string propertyName, int defaultValue)
        {
            return GetOverride(id, propertyName, defaultValue);
        }

        public float GetOverrideOrDefault(string id, string propertyName, float defaultValue)
        {
            return GetOverride(id, propertyName, defaultValue);
        }

        public bool GetOverrideOrDefault(string id, string propertyName, bool defaultValue)
        {
            return GetOverride(id, propertyName, defaultValue);
        }

        public DateTime GetOverrideOrDefault(string id, string propertyName, DateTime defaultValue)
        {
            return GetOverride(id, propertyName, defaultValue);
        }

        public List<string> GetOverrideOrDefault(string id, string propertyName, List<string> defaultValue)
        {
            return GetOverride(id, propertyName, defaultValue);
        }

        /// <summary>
        /// Asks the schedule for the patch of id and propertyName that is ongoing at Now; null
        /// means there is none.
        /// </summary>
        public PatchingSchedule.OngoingPatch GetPatchForProperty(string id, string propertyName)
        {
            return patchingSchedule.Find(id, propertyName, Now);
        }

        private T GetOverride<T>(string id, string propertyName, T defaultValue)
        {
            PatchingSchedule.OngoingPatch ongoing = GetPatchForProperty(id, propertyName);
            // Convert is asked for typeof(T), so the boxed result unboxes or casts to T.
            return ongoing == null ? defaultValue : (T)Convert(ongoing.patch.properties[propertyName], typeof(T));
        }

        /// <summary>
        /// Patch windows follow the server clock when one is set; otherwise the machine's UTC time
        /// is used.
        /// </summary>
        private static DateTime Now
        {
            get { return Env.serverTime != null ? Env.serverTime.UtcNow : DateTime.UtcNow; }
        }

        /// <summary>
        /// Only concrete EntityRef subclasses from EntityRef's own assembly are found. A null or
        /// unknown class name fails the assertion and gives null.
        /// </summary>
        private static Type GetRefType(string className)
        {
            if (_refTypes == null)
            {
                _refTypes = new Dictionary<string, Type>();
                foreach (Type type in typeof(EntityRef).Assembly.GetTypes())
                {
                    if (typeof(EntityRef).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        _refTypes[type.Name] = type;
                    }
                }
            }
            Type result = null;
            if (className == null || !_refTypes.TryGetValue(className, out result))
            {
                Assertion.Fail("Unknown reference table class \"{0}\"", className);
            }
            return result;
        }

        /// <summary>
        /// Searches public instance members from the most derived type up through its base types,
        /// with case-sensitive names. At each level a field wins over a property, and a property
        /// counts only if it has a public setter; a read-only property is passed over and the
        /// search continues in the base type.
        /// </summary>
        private static MemberInfo GetMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags);
                if (field != null)
                {
                    return field;
                }
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null && property.GetSetMethod() != null)
                {
                    return property;
                }
            }
            return null;
        }

        private static Type GetMemberType(Type type, string name)
        {
            MemberInfo member = GetMember(type, name);
            // Gives null when GetMember finds no member.
            return member is FieldInfo ? ((FieldInfo)member).FieldType : member is PropertyInfo ? ((PropertyInfo)member).PropertyType : null;
        }

        /// <summary>
        /// listItem is true for child elements. For a List&lt;&gt; member, each element appends one
        /// converted item. Otherwise, as for attributes and for elements naming non-list members,
        /// the whole text is converted and assigned, replacing any earlier value.
        /// </summary>
        private static void SetMember(EntityRef entity, string name, string text, bool listItem)
        {
            MemberInfo member = GetMember(entity.GetType(), name);
            Assertion.Check(member != null, "{0} has no field {1} (row \"{2}\")", entity.GetType().Name, name, entity.id);
            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;
            Type memberType = field != null ? field.FieldType : property.PropertyType;
            object value;
            if (listItem && IsList(memberType))
            {
                // An existing list is reused, so repeated elements accumulate; the list is created
                // only while the member is still null.
                IList list = (IList)(field != null ? field.GetValue(entity) : property.GetValue(entity, null)) ?? (IList)Activator.CreateInstance(memberType);
                list.Add(Convert(text, memberType.GetGenericArguments()[0]));
                value = list;
            }
            else
            {
                value = Convert(text, memberType);
            }
            if (field != null)
            {
                field.SetValue(entity, value);
            }
            else
            {
                property.SetValue(entity, value, null);
            }
        }

        /// <summary>
        /// Only List&lt;T&gt; itself counts; arrays and other collections fall through to the
        /// failure at the end of Convert.
        /// </summary>
        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>
        /// Checks run in a fixed order: string, List&lt;&gt;, nullable, enum, DateTime, then
        /// numbers and bool.
        /// </summary>
        private static object Convert(string text, Type type)
        {
            if (type == typeof(string))
            {
                // Strings are kept exactly as written, without trimming.
                return text;
            }
            if (IsList(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                // Items are split on commas, trimmed, stripped of empty entries and each converted
                // recursively; for example, "1, 2,,3" read as List<int> gives [1, 2, 3].
                foreach (string item in text.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                {
                    list.Add(Convert(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
            {
                // Empty text gives null for a nullable member; any other text is read as the
                // underlying type.
                return string.IsNullOrEmpty(text) ? null : Convert(text, nullable);
            }
            if (type.IsEnum)
            {
                // Enum names match in any case, and Enum.Parse also accepts numeric text.
                return Enum.Parse(type, text.Trim(), true);
            }
            if (type == typeof(DateTime))
            {
                // Text without an offset is taken as UTC, and the result is kept in UTC.
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }
            if (type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(double) || type == typeof(bool))
            {
                // The invariant culture makes "1.5" parse the same on every device. bool accepts
                // true or false in any case but not 1 or 0, and "1.5" fails for int.
                return System.Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
            }
            // Any other member type, such as an array or a custom class, cannot be read.
            Assertion.Fail("Cannot read reference value of type {0}", type.Name);
            return null;
        }
    }
}
