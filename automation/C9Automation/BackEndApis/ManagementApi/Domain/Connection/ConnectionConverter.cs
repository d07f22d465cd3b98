/*
 * Reads a polymorphic connection from JSON. It peeks at the first property, connectionType, to
 * choose the concrete class, then walks the remaining properties one at a time and assigns each to
 * the matching member of that class. The reader must start on the object's StartObject token, and
 * connectionType must come first. Nested party objects are filled with serializer.Populate and
 * scalars with serializer.Deserialize. Writing is not supported, so serializing through this
 * converter throws.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionConverter : JsonConverter<Connection>
    {
        public override void WriteJson(JsonWriter writer, Connection value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null for a JSON null. Otherwise it returns a new subclass instance and ignores
        /// existingValue.
        /// </summary>
        public override Connection ReadJson(JsonReader reader, Type objectType, Connection existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var jsonReader = reader;
            if ( reader.TokenType == JsonToken.Null)
                return null;
            // Moves from StartObject onto the first property name. Only the name's text is
            // checked, not the token type.
            reader.Read(); //first PropertyName
            // Order matters: {"createdOn":…,"connectionType":"hoot"} throws here, because the
            // class must be known before any other field has somewhere to go.
            if (reader.Value as string != "connectionType")
                throw new InvalidOperationException();
            reader.Read(); //ConnectionType property value
            // The cast to string throws InvalidCastException for a numeric type value. A JSON null
            // gives null, which falls to the default case below.
            var connectionType = (string)reader.Value;
            Connection result;
            // Matching is exact and case-sensitive. Both ringdown and shoutdown become
            // GroupConnection, and any other text, such as "Hoot", throws NotSupportedException.
            switch (connectionType)
            {
                case "ringdown":
                case "shoutdown":
                    result = new GroupConnection();
                    break;
                case "intercom":
                    result = new IntercomConnection();
                    break;
                case "hoot":
                    result = new NonMulticastHootConnection();
                    break;
                case "dialtone":
                    result = new CloudDialToneConnection();
                    break;
                default:
                    throw new NotSupportedException();
            }
            // Keeps the exact text read, so a GroupConnection still tells ringdown from shoutdown.
            result.ConnectionType = connectionType;
            // Each pass starts on a property name, and the loop stops on the object's EndObject,
            // where the reader is left. After each handler the reader rests on the value's last
            // token, so this Read lands on the next name.
            while (reader.Read() && reader.TokenType != JsonToken.EndObject) //PropertyName
            {
                var propertyName = jsonReader.Value as string;
                // Advances onto the value that the handlers below consume. A key with no case
                // leaves its value unread; a single-token value is then passed over by the loop's
                // next Read.
                reader.Read(); // property value
                switch (propertyName)
                {

                    // A repeated connectionType key overwrites the text set above but does not
                    // change the class already chosen.
                    case "connectionType":
                        result.ConnectionType = serializer.Deserialize<string>(reader);
                        break;
                    case "createdOn":
                        // A nullable DateTime is requested, so a JSON null here yields null.
                        result.CreatedOn = serializer.Deserialize<DateTime?>(reader);
                        break;
                    // The three virtual-circuit fields are set only for group, intercom and hoot
                    // results.
                    case "connectionNumber":
                        if (result is VirtualCircuitConnection circuitResult)
                            circuitResult.ConnectionNumber = serializer.Deserialize<string>(reader);
                        break;
                    case "connectionId":
                        if (result is VirtualCircuitConnection idResult)
                            idResult.ConnectionId = serializer.Deserialize<long>(reader);
                        break;
                    case "lastUpdated":
                        if (result is VirtualCircuitConnection updatedResult)
                            updatedResult.LastUpdated = serializer.Deserialize<DateTime>(reader);
                        break;
                    // Each subclass gets a fresh party object, and Populate reads the nested
                    // object into it, ending on that object's EndObject.
                    case "nearEnd":
                        if (result is GroupConnection groupResult)
                        {
                            groupResult.NearEnd = new GroupConnectionParty();
                            serializer.Populate(reader, groupResult.NearEnd);
                        }
                        else if (result is IntercomConnection intercomResult)
                        {
                            intercomResult.NearEnd = new IntercomEnd();
                            serializer.Populate(reader, intercomResult.NearEnd);
                        }
                        else if (result is NonMulticastHootConnection hootResult)
                        { 
                            hootResult.NearEnd = new NonMulticastHootConnectionParty();
                            serializer.Populate(reader, hootResult.NearEnd);
                        }
                        break;
                    // Only GroupConnection has a far-end member, so this key is used only for
                    // ringdown and shoutdown.
                    case "farEnd":
                        if (result is GroupConnection result_)
                        {
                            result_.FarEnd = new GroupConnectionParty();
                            serializer.Populate(reader, result_.FarEnd);
                        }
                        break;
                    case "legacyId":
                        (result as GroupConnection).LegacyId = serializer.Deserialize<string>(reader);
                        break;

                    case "intercomType":
                        (result as IntercomConnection).IntercomType = serializer.Deserialize<string>(reader);
                        break;

                    // The cases from here to the end of the switch each copy one key into the
                    // CloudDialToneConnection property of the same name.
                    case "recordConnection":
                        (result as CloudDialToneConnection).RecordConnection = serializer.Deserialize<string>(reader);
                        break;
                    case "displayName":
                        (result as CloudDialToneConnection).DisplayName = serializer.Deserialize<string>(reader);
                        break;
                    case "lineId":
                        (result as CloudDialToneConnection).LineId = serializer.Deserialize<long?>(reader);
                        break;
                    case "extension":
                        (result as CloudDialToneConnection).Extension = serializer.Deserialize<string>(reader);
                        break;
                    case "voicemailTargetNumber":
                        (result as CloudDialToneConnection).VoicemailTargetNumber = serializer.Deserialize<string>(reader);
                        break;
                    case "divertTarget":
                        (result as CloudDialToneConnection).DivertTarget = serializer.Deserialize<string>(reader);
                        break;
                    case "directInwardDial":
                        (result as CloudDialToneConnection).DirectInwardDial = serializer.Deserialize<string>(reader);
                        break;
                    case "callForwardNoAnswer":
                        (result as CloudDialToneConnection).CallForwardNoAnswer = serializer.Deserialize<string>(reader);
                        break;
                    case "callForwardBusyTarget":
                        (result as CloudDialToneConnection).CallForwardBusyTarget = serializer.Deserialize<string>(reader);
                        break;
                    case "callForwardNotRegisteredTarget":
                        (result as CloudDialToneConnection).CallForwardNotRegisteredTarget = serializer.Deserialize<string>(reader);
                        break;
                    case "lineAppearance":
                        (result as CloudDialToneConnection).LineAppearance = serializer.Deserialize<int>(reader);
                        break;
                    case "region":
                        (result as CloudDialToneConnection).Region = serializer.Deserialize<string>(reader);
                        break;
                    case "prerecordedAnnouncement":
                        (result as CloudDialToneConnection).PrerecordedAnnouncement = serializer.Deserialize<string>(reader);
                        break;
                }
            }
            // Holds only the keys the switch recognised; every other member keeps its default.
            return result;

        }
    }
}
