/*
 * Holds one form field name and value, sent as a "key=value" body pair.
 */
namespace WebRequest {
  public class KeyPair {
    public KeyPair() { }
    public KeyPair(string key,string value) {
      this.key = key;
      this.value = value;
    }
    public string key { get; set; }
    public string value { get; set; }
  }
}
