/*
 * Wraps a feature-catalogue role as a storable item: Read and Write pass straight through to the
 * role, and DoUpdate fires the OnUpdate callback when one is set.
 */
namespace Quamero.Data.S101
{
    using System;
    using System.IO;
    using Quamero.Data.S100;

    public class RoleAssociation : IDBItem
    {
        public RoleAssociation(FC_Role role)
        {
            Role = role;
        }

        public FC_Role Role { get; private set; }

        public void Read(BinaryReader r)
        {
            Role.Read(r);
        }

        public void Write(BinaryWriter w)
        {
            Role.Write(w);
        }

        public Action OnUpdate { get; set; }
        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }
    }
}
