using System.Collections.Generic;
using BravaTia.Ldap.Models.DTOs;

namespace BravaTia.Ldap.Models.Response
{
    /// <summary>
    /// Response for getting dropdown values from database
    /// </summary>
    /// <typeparam name="T">Type. Should be inherited from BaseDropdownValuesDto</typeparam>
    public class DropdownValuesResponse<T> : ErrorResponse
    {
        /// <summary>
        /// Dropdown values
        /// </summary>
        public IList<T> DropdownValues { get; set; }
    }
}
