/*
 * Maps SAML 2.0 names to their standard URNs through StringValue attributes: the protocol
 * namespace, the assertion namespace and the password authentication context class.
 */
using DrameNix.Common.Models.StatusCode;

namespace QuabeVia.Components.Authentication.SAMLSso.Helper
{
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
