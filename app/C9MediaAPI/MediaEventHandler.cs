namespace C9MediaAPI
{
    /// <summary>
    /// A media engine event as C9MediaClient raises it: the event's name and its content in JSON.
    /// </summary>
    public delegate void MediaEventHandler(string name, string content);
}
