/*
 * Reference entry listing strings that name body part prefabs.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class BodyPartsSetRef : EntityRef
	{
		public List<string> parts_prefabs;
	}
}
