/*
 * Concrete product with a token type and cost. Construction stamps a UTC creation time and a fresh
 * GUID ID.
 */
using System;
using System.Security.Claims;

namespace Quamero.CreditService.Datamodel
{
    public class Product : IProduct
    {
        private string id = Guid.NewGuid().ToString();

        public Product()
        {
            this.CreatedAt = DateTime.UtcNow;
            // GetType().Name returns the runtime class name, so a subclass gets its own name as
            // Key.
            this.Key = this.GetType().Name;
        }
        public string Key { get; set; }
        public string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string Name { get; set; }
 
        public int Cost { get; set; }

        public TokenType TokenType { get; set; }

        public DateTime UpdatedAt { get; set; }

        public DateTime CreatedAt { get; set; }


    }
}
