/*
 * Sound entry holding one string value; GetString fetches it by id and asserts the SoundsRef
 * exists before reading value.
 */
namespace Zenmetor.ContractKiller3.Model {
  public class SoundsRef : EntityRef {
    public string value;

    public static string GetString(IReference reference, string param) {
      var soundRef = reference.Get<SoundsRef>(param);
      Assertion.Check(soundRef != null, "Cannot find SoundsRef with id = \"{0}\"", param);
      return soundRef.value;
    }
  }
}
