/*
 * Loads the reference and reference_override text assets from Resources and builds a Reference:
 * tables come from the first, the patching schedule from the second, and post-load processing runs
 * last.
 */
using System.IO;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public static class ReferenceReader
	{
		public static byte[] Read()
		{
			return Load("reference");
		}

		public static byte[] ReadOverride()
		{
			return Load("reference_override");
		}

		public static Reference ReadAndParse()
		{
			Reference reference = new Reference();
			reference.ParseTables(new MemoryStream(Read()));
			reference.ParsePatchingSchedule(new MemoryStream(ReadOverride()));
			reference.postLoadProcess();
			return reference;
		}

		private static byte[] Load(string path)
		{
			TextAsset asset = Resources.Load<TextAsset>(path);
			Assertion.Check(asset != null, "Cannot load resource {0}", path);
			return asset.bytes;
		}
	}
}
