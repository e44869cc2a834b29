/*
 * Shows one alliance in the NAP list with its country emblem, localized name, a colour ring and a
 * skull once the alliance stops running. SetAllianceModel must be called first. It fills the
 * widgets, sets the icon state and subscribes to the model's destroyed event, which later
 * refreshes the icon and forwards the loss to NAPManager2.Instance. OnDestroy removes that
 * subscription again.
 */
using UnityEngine;
using System.Collections.Generic;
using Models;
using Localization;

namespace NAP {
    public class NAPListEntry : MonoBehaviour {

        public tk2dSprite allianceEmblem;
        public tk2dSprite ring;
        public tk2dSprite skull;
        public Transform rotHandle;
        public tk2dTextMesh displayName;
        private AllianceModel _allianceModel;

        [Header ("debug")]
        public int allianceViewID;

        // alliance name -> atlas sprite name
        private Dictionary<UsedAlliances.AllianceName,string> spriteAllianceMapping  = new Dictionary<UsedAlliances.AllianceName, string> {
            {UsedAlliances.AllianceName.USA,"usa"},
            {UsedAlliances.AllianceName.WesternEurope,"europa"},
            {UsedAlliances.AllianceName.NorthKorea,"korea"},
            {UsedAlliances.AllianceName.Russia,"russia"},
            {UsedAlliances.AllianceName.IndiaPakistan,"pakindia"},
            {UsedAlliances.AllianceName.SouthAfrica,"africa"},
            {UsedAlliances.AllianceName.China,"china"},
            {UsedAlliances.AllianceName.Brasil,"brasil"},
            {UsedAlliances.AllianceName.Australia,"australia"},
            {UsedAlliances.AllianceName.Israel,"israel"},
            {UsedAlliances.AllianceName.Iran,"iran"},
            {UsedAlliances.AllianceName.Kazakhstan,"kazakhstan"},
         };

        public float Delta { get; set; }

        public void OnDestroy () {
            _allianceModel.OnDestroyed -= OnAllianceDestroyed;
            _allianceModel = null;
        }

        public void SetAllianceModel ( AllianceModel m ) {
            _allianceModel = m;
            // The atlas name joins the prefix and the mapped suffix, so Russia resolves to
            // "1d_country-russia".
            allianceEmblem.spriteId = allianceEmblem.GetSpriteIdByName ( string.Format("1d_country-{0}",spriteAllianceMapping[_allianceModel.Name]) );
            // With the Russian font active the name is upper-cased, otherwise lower-cased, and
            // Commit applies the text to the mesh.
            displayName.text = LocalizationManager.UseRussianFont ? _allianceModel.LocName.ToUpper() : _allianceModel.LocName.ToLower();
            displayName.Commit();
            if ( _allianceModel.IsHuman ) {
                displayName.GetComponent<Renderer>().enabled = false;
            }
            UpdateIcon();
            _allianceModel.OnDestroyed += OnAllianceDestroyed;
            // Recorded for inspection under the debug header.
            allianceViewID = ((AllianceView)_allianceModel.View).GetInstanceID();
        }

        public void SetColor ( Color color ) {
            ring.color = color;
        }

        public AllianceModel Model {
            get { return _allianceModel; }
        }

        /// <summary>
        /// A running alliance gets a fully opaque emblem and its ring; otherwise the emblem drops
        /// to 40% alpha and the skull replaces the ring.
        /// </summary>
        private void UpdateIcon () {
            if ( _allianceModel.Running ) {
                allianceEmblem.color = new Color(1f,1f,1f,1f);
                ring.GetComponent<Renderer>().enabled = true ;
                skull.GetComponent<Renderer>().enabled = false;
            }
            else {
                allianceEmblem.color = new Color(1f,1f,1f,0.4f);
                ring.GetComponent<Renderer>().enabled = false ;
                skull.GetComponent<Renderer>().enabled = true;
            }

        }

        private void OnAllianceDestroyed ( AllianceModel destroyedAlliance ) {
            UpdateIcon();
            NAPManager2.Instance.ReportAllianceDestroyed ( destroyedAlliance );
        }
    }
}
