/*
 * Tracks one nation's lifecycle state. The state starts at idle and switches to active when the
 * nation model raises its alliance-assigned event. At that moment the neighbour views are fetched
 * and cached, so AllNeighbors is null before it.
 */
using System.Collections.Generic;
using System;

namespace Models
{
    public class NationState
    {
        NationModel nationModel;
        
        List<NationView> _allNeighbors;

        public NationState(NationModel nationModel)
        {
            this.nationModel = nationModel;
            this.nationModel.AllianceAssignedEvent += HandleAllianceAssignedEvent;
            State = States.idle;
        }

        public AllianceModel Alliance { get; set; }
        
        public enum States { idle, active, building, researching, aquiring, disarming, getaquired, destroyed, cooldown, cobalt, dirtybomb }

        public States State { get; set; }

        void HandleAllianceAssignedEvent(object sender, EventArgs e)
        {
            _allNeighbors = nationModel.GetLegacyNeighborViews();
            State = States.active;
        }

        public bool CanBeHighlighted
        {
            // Highlighting needs Alliance to be null and the state to be other than dirtybomb,
            // getaquired or cobalt. The event handler above changes the state but never sets
            // Alliance.
            get { return State != States.dirtybomb && State != States.getaquired && State != States.cobalt && Alliance == null; }
        }

        public bool WasDestroyed
        {
            get { return State == States.destroyed; }
        }

        public bool WasCobaltized
        {
            get { return State == States.cobalt; }
        }

        public List<NationView> AllNeighbors { get { return _allNeighbors; } }

    }
}
