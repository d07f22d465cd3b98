/*
 * Contract for adding authentication to an outgoing HTTP request and returning the message to
 * send.
 */
namespace C9Automation.BackEndApis
{
  using System.Net.Http;

  public interface IAuthenticator
  {
    HttpRequestMessage AuthenticateRequestMessage(HttpRequestMessage requestMessage);
  }
}
