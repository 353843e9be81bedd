/*
 * Credentials and claim names sent as the JSON body of the login request; Claims starts as an
 * empty list.
 */
using System;
using System.Collections.Generic;

namespace Quamero.Ends.WebClient.Model
{
    public class LoginInfo
    {
        public string UserName { get; set; }
        public string Password { get; set; }

        public List<String> Claims { get; set; }

        public LoginInfo()
        {
            Claims = new List<String>();
        }
    }
}
