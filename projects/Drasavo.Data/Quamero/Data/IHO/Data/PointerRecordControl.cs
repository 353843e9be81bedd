/*
 * Carries an update instruction with an index and a count, as a settable IPointerRecordControl
 * that can be built directly or copied from another instance.
 */
using System;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.IHO.Data {
    public class PointerRecordControl : IPointerRecordControl {

        /// <summary>
        /// Index and count default to zero when only the instruction is given.
        /// </summary>
        public PointerRecordControl(UpdateInstruction updateInstruction, int index = 0, int count =0) {
            UpdateInstruction = updateInstruction;
            Index = index;
            Count = count;
        }

        public PointerRecordControl(IPointerRecordControl original) {
            UpdateInstruction = original.UpdateInstruction;
            Index = original.Index;
            Count = original.Count;
        }

        #region IPointerRecordControl Members

        public UpdateInstruction UpdateInstruction { get; set; }

        public int Index { get; set; }

        public int Count { get; set; }
        #endregion
    }
}
