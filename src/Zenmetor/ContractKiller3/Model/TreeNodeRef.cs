/*
 * Node in a graph of entries whose parent field lists parent ids separated by commas. Caching
 * links each node in both directions: it adds itself to each parent's Children and adds the parent
 * to its own Parents, so a node can have several parents.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model {
  public abstract class TreeNodeRef : EntityRef {
    public string parent;

    private readonly List<TreeNodeRef> _children = new List<TreeNodeRef>();
    private readonly List<TreeNodeRef> _parents = new List<TreeNodeRef>();

    public List<TreeNodeRef> Parents {
      get { return _parents; }
    }

    public List<TreeNodeRef> Children {
      get { return _children; }
    }

    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);
      if (!string.IsNullOrEmpty(parent)) MakeLinks(reference);
    }

    private void MakeLinks(IReference reference) {
      // Ids are not trimmed, so "a,b" works while "a, b" looks up " b". Each call appends links
      // again, so the links assume CacheReference runs once.
      var parents = parent.Split(',');
      foreach (var p in parents) {
        var parentRef = reference.Get<TreeNodeRef>(p);
        Assertion.Check(parentRef != null, "Cannot find parent node {0} for node {1}", p, id);

        parentRef._children.Add(this);
        _parents.Add(parentRef);
      }
    }
  }
}
