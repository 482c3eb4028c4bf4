/*
 * Currency entry with no fields of its own, marked IAlwaysAddableRef.
 */
namespace Zenmetor.ContractKiller3.Model {
  public class CurrencyRef : EntityRef, IAlwaysAddableRef {
  }
}
