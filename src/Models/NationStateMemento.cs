/*
 * Snapshot holder for a nation state value and the list of all neighbouring nations.
 */
using System.Collections.Generic;

namespace Models
{
    public class NationStateMemento
    {
        public NationStateMemento()
        {
        }

        public NationState.States State
        {
            get;
            set;
        }

        public List<NationModel> AllNeighbors
        {
            get;
            set;
        }
    }
}
