/*
 * Links a scene object to a HumanPlayer model: Start finds the PlayerView on this object or a
 * parent, SetModel stores the model, and the getters hand back the model or its alliance's tech
 * tree.
 */
using UnityEngine;
using System;
using AI;

namespace Controllers {
    public class HumanPlayerController : MonoBehaviour {

        private PlayerView view;
        private FirstStrike.Player.HumanPlayer model;

        void Start() {
            view = (PlayerView)transform.GetComponentInParent(typeof(PlayerView));
        }

        public void SetModel(FirstStrike.Player.HumanPlayer model) {
            this.model = model;
        }

        /// <summary>
        /// Works only after SetModel has stored a non-null model; before that it throws instead of
        /// returning null.
        /// </summary>
        public TechTree GetTechTree() {
            if (model != null) {
                return model.Alliance.GetTechTree();
            }
            else {
                throw new Exception("No model set!");
            }
        }

        public FirstStrike.Player.HumanPlayer GetHumanPlayer() {
            return model;
        }

    }
}
