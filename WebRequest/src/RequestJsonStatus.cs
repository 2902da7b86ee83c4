/*
 * Carries an integer status and a text message as settable properties.
 */
namespace WebRequest {
  public class RequestJsonStatus {
    public int status { get; set; }
    public string message { get; set; }
  }
}
