/*
 * Lays out one to three reward plates for an event. Each id gets a copy of the given prefab under
 * the slot for its position, and only the layout group for that count stays active. The prefab
 * must carry an EventRewardConsumableItemPlate or a subclass, whose virtual Init fills it.
 */
namespace Zenmetor.ContractKiller3
{
	public class EventRewards : UnityEngine.MonoBehaviour
	{
		public UnityEngine.GameObject OneItem;
		public UnityEngine.GameObject TwoItems;
		// UILabels offsets hack 
		public UnityEngine.Transform ItemOffsetLeftOfTwo;
		public UnityEngine.Transform ItemOffsetRightOfTwo;
		public UnityEngine.GameObject ThreeItems;
		// UILabels offsets hack 
		public UnityEngine.Transform ItemOffsetLeftOfThree;
		public UnityEngine.Transform ItemOffsetRightOfThree;

		public void Init(System.Collections.Generic.IList<string> itemIds, bool grand, UnityEngine.GameObject platePrefab)
		{
			switch (itemIds.Count)
			{
				case 1:
					// center
					CreateRewardPlate(itemIds[0], OneItem.transform, platePrefab, single: true, grand: grand);
					break;
				// Two or three rewards pass single false, so their plates use the small
				// backgrounds.
				case 2:
					// left
					CreateRewardPlate(itemIds[0], ItemOffsetLeftOfTwo, platePrefab, single: false, grand: grand);
					// right
					CreateRewardPlate(itemIds[1], ItemOffsetRightOfTwo, platePrefab, single: false, grand: grand);
					break;
				case 3:
					// left
					CreateRewardPlate(itemIds[0], ItemOffsetLeftOfThree, platePrefab, single: false, grand: grand);
					// center
					CreateRewardPlate(itemIds[1], ThreeItems.transform, platePrefab, single: false, grand: grand);
					// right
					CreateRewardPlate(itemIds[2], ItemOffsetRightOfThree, platePrefab, single: false, grand: grand);
					break;
				// Any other count, including zero, fails the assertion and returns before the
				// groups are toggled.
				default:
					Assertion.Fail("Incorrect reward (items count = {0})!", itemIds.Count);
					return;
			}

			OneItem.SetActive(itemIds.Count == 1);
			TwoItems.SetActive(itemIds.Count == 2);
			ThreeItems.SetActive(itemIds.Count == 3);
		}

		void CreateRewardPlate(string id, UnityEngine.Transform parent, UnityEngine.GameObject prefab, bool single, bool grand)
		{
			UnityEngine.GameObject obj = Utils.Instantiate(prefab);
			Utils.PlaceUnderAndApplyLayer(obj, parent);

			EventRewardConsumableItemPlate plate = obj.GetComponent<EventRewardConsumableItemPlate>();
			plate.Init(id, single, grand);

		}
	}
}
