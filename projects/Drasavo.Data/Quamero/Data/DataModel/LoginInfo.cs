/*
 * User name, password and claim names for a login. Claims starts as an empty list, never null
 * after construction.
 */
using System.Collections.Generic;
namespace Quamero.Data.DataModel
{
    public class LoginInfo
    {
        public LoginInfo()
        {
            this.Claims = new System.Collections.Generic.List<string>();

        }


        public string UserName { get; set; }

        public string Password { get; set; }


        public System.Collections.Generic.List<string> Claims { get; set; }
    }
}
