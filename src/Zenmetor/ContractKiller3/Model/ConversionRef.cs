/*
 * Conversion table between two Type values whose points are parsed from a converted list and kept
 * sorted by ascending value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model {
  public class ConversionRef : EntityRef {
    public Type from_type;
    public Type to_type;
    public string convertedList;

    public List<Point> points = new List<Point>();

    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);
      // Each point reads a value pair and a result pair, e.g.
      // "value-20,result-5,value-10,result-2" yields points ordered 10→2, 20→5.
      points = RefUtils.ReadAll<Point>(convertedList).OrderBy(x => x.value).ToList();
    }

    public class Point {
      public int value;
      public int result;
    }

    public enum Type {
      sc, hc, tc = 6, time = 11
    }
  }
}
