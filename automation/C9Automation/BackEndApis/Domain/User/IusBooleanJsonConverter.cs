using System;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User;

/// <summary>
/// Lenient flag reader and 1/0 writer for the back end's boolean fields. It is applied per property
/// through JsonConverter attributes.
/// </summary>
public class IusBooleanJsonConverter
	: JsonConverter
{
	/// <summary>
	/// A null flag stays a JSON null instead of becoming 0, so "unset" survives a round trip.
	/// </summary>
	public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
	{
		if ( value == null )
		{
			writer.WriteNull();
			return;
		}

		// The writer emits a number, never a JSON boolean. For example, true is written as 1.
		writer.WriteValue( ( bool )value ? 1 : 0 );
	}

	public override object ReadJson( JsonReader reader, Type objectType, object existingValue,
	                                 JsonSerializer serializer )
	{
		// reader.Value for a JSON true token stringifies as "True", and a number 1 stringifies as
		// "1", so lowercasing lets both token kinds match the same cases. Surrounding spaces are
		// ignored: " Yes " reads as true. Any other text, a JSON null included, drops through to a
		// fresh JsonSerializer that does not use the caller's settings.
		switch ( ( reader.Value?.ToString() ?? string.Empty ).ToLower().Trim() )
		{
			case "true":
			case "yes":
			case "1":
			case "y":
			{
				return true;
			}
			case "false":
			case "no":
			case "0":
			case "n":
			{
				return false;
			}
		}

		//Fall back on default deserializer if the value is not recognized - Most likely a null value and then just the default serialization will deal with it.
		return new JsonSerializer().Deserialize( reader, objectType );
	}

	/// <summary>
	/// Only consulted when the converter is registered globally. Attribute-applied use bypasses
	/// this check, which is how it reaches bool? properties too.
	/// </summary>
	public override bool CanConvert( Type objectType )
	{
		return objectType == typeof( bool );
	}
}
