/*
 * Shows event rules inside a scroll view. Init picks the event's rules prefab, falling back to a
 * default path when it is empty. Each OnEnable instantiates that prefab under this object and
 * connects it to the event and scroll view. OnDisable destroys the content, so the next enable
 * builds a fresh copy.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 {

public class RulesPage : MonoBehaviour {
  private string _prefabPath;
  private string _eventId;
  private UIScrollView _scrollView;
  private GameObject _content;

  public void Init(PVPEventRef pvpEvent, UIScrollView scrollView) {
    _prefabPath = string.IsNullOrEmpty(pvpEvent.rules_prefab) ? "Assets/AssetBundles/GUI/PVPEvent/PVPEventRulesDialogContent.prefab" : pvpEvent.rules_prefab;
    _eventId = pvpEvent.id;
    _scrollView = scrollView;
  }

  void OnEnable() {
    // Init must run before the first enable, since the prefab path comes from it.
    GameObject obj = Utils.LoadAndInstantiate(_prefabPath);
    _content = obj;
    obj.transform.parent = transform;
    obj.transform.Reset();
    obj.GetComponent<PVPEventRulesDialogContent>().Init(_eventId, _scrollView);
    obj.GetComponent<UIDragScrollView>().scrollView = _scrollView;
  }

  void OnDisable() {
    if (_content != null) {
      Destroy(_content);
      _content = null;
    }
  }
}

} // namespace Zenmetor.ContractKiller3
