// ReSharper disable InconsistentNaming

namespace QuabeVia.Components.Authentication.SAMLSso.Helper
{
    /// <summary>
    /// SAML 2.0 protocol and assertion namespaces and the password authentication context class,
    /// each carrying its URN in a StringValue attribute.
    /// </summary>
    public enum SAMLProtocols
    {
        [StringValue("urn:oasis:names:tc:SAML:2.0:protocol")]
        SAML_20_PROTOCOL,
        [StringValue("urn:oasis:names:tc:SAML:2.0:assertion")]
        SAML_20_ASSERTION,
        [StringValue("urn:oasis:names:tc:SAML:2.0:ac:classes:Password")]
        SAML_20_AC_CLASSES_PASSWORD
    }
}
