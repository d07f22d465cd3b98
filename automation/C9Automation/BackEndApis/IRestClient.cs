/*
 * Contract for a client that sends HTTP requests to a REST endpoint. One region carries plain
 * objects and the other carries Protocol Buffers messages. Each operation comes as a blocking Send
 * and as a SendAsync that also takes a CancellationToken. Overloads differ in whether they return
 * a reply of type T, send a payload of type TP, and take key/value parameters.
 */
namespace C9Automation.BackEndApis
{
  using System.Collections.Generic;
  using System.Net.Http;
  using System.Threading;
  using System.Threading.Tasks;

  using Google.Protobuf;

  public interface IRestClient
  {
    #region SendAsync/Send

    /// <summary>
    /// This is the fullest form: method, endpoint path, key/value parameters, payload and token. T
    /// and TP must be reference types, so value types such as int cannot be sent or returned
    /// directly.
    /// </summary>
    Task<T> SendAsync<T, TP>(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload, CancellationToken cancellationToken)
      where T : class
      where TP : class;

    T Send<T, TP>(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload)
      where T : class
      where TP : class;

    Task<T> SendAsync<T, TP>(HttpMethod method, string endPoint, TP payload, CancellationToken cancellationToken)
      where T : class
      where TP : class;

    T Send<T, TP>(HttpMethod method, string endPoint, TP payload)
      where T : class
      where TP : class;

    /// <summary>
    /// From here on there is no payload. T appears only in the return type, so callers must name
    /// it, as in Send&lt;UserPresenceResponse&gt;(HttpMethod.Get, path).
    /// </summary>
    Task<T> SendAsync<T>(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, CancellationToken cancellationToken)
      where T : class;

    T Send<T>(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters)
      where T : class;

    Task<T> SendAsync<T>(HttpMethod method, string endPoint, CancellationToken cancellationToken)
      where T : class;

    T Send<T>(HttpMethod method, string endPoint)
      where T : class;

    /// <summary>
    /// These forms return no result, for when the reply body is not needed. TP is inferred from the
    /// payload argument, so it can be left unwritten.
    /// </summary>
    Task SendAsync<TP>(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload, CancellationToken cancellationToken)
      where TP : class;

    void Send<TP>(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload)
      where TP : class;

    Task SendAsync<TP>(HttpMethod method, string endPoint, TP payload, CancellationToken cancellationToken)
      where TP : class;

    void Send<TP>(HttpMethod method, string endPoint, TP payload)
      where TP : class;

    /// <summary>
    /// The non-generic forms neither send a payload nor read a typed reply.
    /// </summary>
    Task SendAsync(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, CancellationToken cancellationToken);

    void Send(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters);

    Task SendAsync(HttpMethod method, string endPoint, CancellationToken cancellationToken);

    void Send(HttpMethod method, string endPoint);

    #endregion

    #region ProtobufSendAsync/ProtobufSend

    /// <summary>
    /// Protobuf counterpart of the region above. T must implement IMessage&lt;T&gt; and have a
    /// parameterless constructor, which lets an implementation create an empty T to fill. TP needs
    /// only IMessage&lt;TP&gt;. The first parameter is named httpMethod here but method in the
    /// other region, which matters for calls that use named arguments.
    /// </summary>
    Task<T> ProtobufSendAsync<T, TP>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload, CancellationToken cancellationToken)
      where T : IMessage<T>, new()
      where TP : IMessage<TP>;

    T ProtobufSend<T, TP>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload)
      where T : IMessage<T>, new()
      where TP : IMessage<TP>;

    /// <summary>
    /// When both T and TP are present, both must be written out, because C# cannot infer TP while T
    /// is left unstated.
    /// </summary>
    Task<T> ProtobufSendAsync<T, TP>(HttpMethod httpMethod, string endPoint, TP payload, CancellationToken cancellationToken)
      where T : IMessage<T>, new()
      where TP : IMessage<TP>;

    T ProtobufSend<T, TP>(HttpMethod httpMethod, string endPoint, TP payload)
      where T : IMessage<T>, new()
      where TP : IMessage<TP>;

    Task<T> ProtobufSendAsync<T>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, CancellationToken cancellationToken)
      where T : IMessage<T>, new();

    T ProtobufSend<T>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters)
      where T : IMessage<T>, new();

    Task<T> ProtobufSendAsync<T>(HttpMethod httpMethod, string endPoint, CancellationToken cancellationToken)
      where T : IMessage<T>, new();

    T ProtobufSend<T>(HttpMethod httpMethod, string endPoint)
      where T : IMessage<T>, new();

    /// <summary>
    /// These send a protobuf payload and return no result, so TP is inferred from the argument.
    /// </summary>
    Task ProtobufSendAsync<TP>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload, CancellationToken cancellationToken)
      where TP : IMessage<TP>;

    void ProtobufSend<TP>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload)
      where TP : IMessage<TP>;

    Task ProtobufSendAsync<TP>(HttpMethod httpMethod, string endPoint, TP payload, CancellationToken cancellationToken)
      where TP : IMessage<TP>;

    void ProtobufSend<TP>(HttpMethod httpMethod, string endPoint, TP payload)
      where TP : IMessage<TP>;

    /// <summary>
    /// These send no protobuf payload and read no typed reply.
    /// </summary>
    Task ProtobufSendAsync(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, CancellationToken cancellationToken);

    void ProtobufSend(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters);

    Task ProtobufSendAsync(HttpMethod httpMethod, string endPoint, CancellationToken cancellationToken);

    void ProtobufSend(HttpMethod httpMethod, string endPoint);

    #endregion
  }
}
