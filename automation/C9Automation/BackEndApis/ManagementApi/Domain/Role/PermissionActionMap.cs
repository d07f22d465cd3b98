/*
 * A string-keyed dictionary of string lists that serializes as a JSON object of arrays.
 */
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Role
{
    public class PermissionActionMap : Dictionary<String, List<String>>
    {
    }
}
