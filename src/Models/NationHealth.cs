using System;
using FirstStrike;
using UnityEngine;
using AI;

namespace Models
{
    /// <summary>
    /// Tracks a nation's health. Every assignment through Health raises HealthRecalculatedEvent,
    /// which the arsenal uses to resize rocket capacity.
    /// </summary>
    public class NationHealth
    {
        private NationModel nationModel;
        private int _health;

        public NationHealth(NationModel nationModel)
        {
            this.nationModel = nationModel;
            // Placeholder until an alliance is assigned, at which point the tech tree maximum
            // replaces it.
            this._health = AISettings.MAX_HEALTH;
            this.nationModel.AllianceAssignedEvent += HandleAllianceAssignedEvent;
        }

        public event EventHandler HealthRecalculatedEvent;

        /// <summary>
        /// Skipped during save and load so that restored health is not overwritten.
        /// </summary>
        private void HandleAllianceAssignedEvent(object sender, EventArgs e)
        {
            if (SaveLoad.state != SaveLoad.States.idle)
            {
                return;
            }

            TechTree techTree = nationModel.Alliance.GetTechTree();

            // A nation at zero health that gets a new alliance comes back at half of max, rounded;
            // for example max 12 gives 6, and max 5 gives RoundToInt(2.5) = 2 because of banker's
            // rounding.
            if (_health <= 0)
            {
                Health = Mathf.RoundToInt(techTree.MaxHealth / 2.0f);
            }
            else
            {
                Health = techTree.MaxHealth;
            }
        }

        /// <summary>
        /// Floors at 0, and still fires the recalculation event even when health was already 0.
        /// </summary>
        public void ReceiveDamage()
        {
            Health = Mathf.Max(0, this._health - 1);
        }

        /// <summary>
        /// NATION level 5 raises the tech tree's maximum by half (12 becomes 18), and health rises
        /// with it: a full nation reaches the new maximum, a capital keeps its doubled health and a
        /// destroyed nation stays at 0.
        /// </summary>
        public void RecalculateMaxHealth()
        {
            Health = Mathf.RoundToInt(_health * 1.5f);
        }

        public int Health
        {
            get
            {
                return _health;
            }

            set
            {
                this._health = value;

                if (HealthRecalculatedEvent != null)
                {
                    HealthRecalculatedEvent(this, new EventArgs());
                }
            }
        }
    }
}
