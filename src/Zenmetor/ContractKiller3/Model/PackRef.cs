/*
 * Describes a content pack whose flags text is parsed into a key-value dictionary when the
 * reference is cached; a null flags leaves the dictionary empty. The "loc" key marks a
 * localization pack and holds its comma-separated locales, which ContainsLocale searches. Size is
 * not stored but is asked of Env.dlc.dlc by id on each read.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class PackRef : EntityRef
    {
        private const string PAIRS_SEPARATOR = ";";
        private const string PAIR_SEPARATOR = "=";

        private const string LOCALIZATION_FLAG = "loc";
        private const string LOCALE_SEPARATOR = ",";

        public string flags;

        private readonly Dictionary<string, string> _flags = new Dictionary<string, string>();

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            if (flags != null)
            {
                ParseFlags();
            }
        }

        public int size
        {
            get { return Env.dlc.dlc.GetPackSize(id); }
            // Assigning size has no effect.
            set { }
        }

        public bool IsLocalization()
        {
            return _flags.ContainsKey(LOCALIZATION_FLAG);
        }

        public bool ContainsLocale(string locale)
        {
            if (IsLocalization())
            {
                // Uses an exact, case-sensitive match: for flags "loc=en,fr", ContainsLocale("fr")
                // is true and ContainsLocale("FR") is false.
                string[] locales = _flags[LOCALIZATION_FLAG].Split(new[] {LOCALE_SEPARATOR},
                    StringSplitOptions.RemoveEmptyEntries);
                foreach (string a_locale in locales)
                {
                    if (a_locale == locale)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void ParseFlags()
        {
            string[] pairs = flags.Split(new[] {PAIRS_SEPARATOR}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pair in pairs)
            {
                ParsePair(pair);
            }
        }

        private void ParsePair(string pair)
        {
            // Empty pieces are dropped, so "a=" yields one item and "a=b=c" yields three, and both
            // fail the two-item check.
            string[] pairItems = pair.Split(new[] {PAIR_SEPARATOR}, StringSplitOptions.RemoveEmptyEntries);
            Assertion.Check(pairItems.Length == 2, "PackRef.id = {0} => Cannot parse {1} to key=value", id, pair);

            // Keys must be unique across the whole flags text; "loc=en;loc=fr" trips this check.
            Assertion.Check(!_flags.ContainsKey(pairItems[0]), "PackRef.id = {0} => Duplicate key {1}", id, pairItems[0]);

            _flags[pairItems[0]] = pairItems[1];
        }
    }
}
