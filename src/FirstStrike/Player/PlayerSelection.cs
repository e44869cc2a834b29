using System.Collections.Generic;
using System.Runtime.Serialization;
using Models;

namespace FirstStrike.Player
{
    /// <summary>
    /// The player's choices for a match: own alliance, number and names of the computer enemies,
    /// hardcore mode and the two super weapons. Kept after the match, so a restart plays the same
    /// enemies again.
    /// </summary>
    public class PlayerSelection : ISaveLoad
    {
        private static PlayerSelection _instance = new PlayerSelection();

        private UsedAlliances.AllianceName _allianceName = UsedAlliances.AllianceName.NOTSET;
        private List<UsedAlliances.AllianceName> _enemyAllianceNames = new List<UsedAlliances.AllianceName>();
        private SuperWeaponTypes[] _chosenWeapons = new SuperWeaponTypes[] { SuperWeaponTypes.NONE, SuperWeaponTypes.NONE };

        public static PlayerSelection Instance { get { return _instance; } }

        public int NumCPUEnemies { get; set; } = 3;

        public bool HardcoreMode { get; set; }

        /// <summary>
        /// Choosing the own alliance begins a new selection, so the enemies of the last match are
        /// forgotten; a new match from scratch adds its enemies again.
        /// </summary>
        public UsedAlliances.AllianceName AllianceName
        {
            get { return _allianceName; }
            set
            {
                _allianceName = value;
                _enemyAllianceNames.Clear();
            }
        }

        public void AddEnemyAllianceName(UsedAlliances.AllianceName name)
        {
            if (!_enemyAllianceNames.Contains(name))
                _enemyAllianceNames.Add(name);
        }

        public IEnumerable<UsedAlliances.AllianceName> EnemyAllianceNameList { get { return _enemyAllianceNames; } }

        /// <summary>
        /// Two slots; NONE marks an empty one.
        /// </summary>
        public SuperWeaponTypes[] ChosenWeapons
        {
            get { return _chosenWeapons; }
            set { _chosenWeapons = value; }
        }

        #region Save, Load
        /// <summary>
        /// The loaded selection replaces the current one, since the restored game is played with it.
        /// </summary>
        public object Load(SerializationInfo info)
        {
            PlayerSelection ps = new PlayerSelection();
            ps._allianceName = (UsedAlliances.AllianceName)info.GetValue("_allianceName", typeof(UsedAlliances.AllianceName));
            ps._enemyAllianceNames = (List<UsedAlliances.AllianceName>)info.GetValue("_enemyAllianceNames", typeof(List<UsedAlliances.AllianceName>));
            ps._chosenWeapons = (SuperWeaponTypes[])info.GetValue("_chosenWeapons", typeof(SuperWeaponTypes[]));
            ps.NumCPUEnemies = (int)info.GetValue("NumCPUEnemies", typeof(int));
            ps.HardcoreMode = (bool)info.GetValue("HardcoreMode", typeof(bool));
            _instance = ps;
            return ps;
        }

        public void Save(SerializationInfo info)
        {
            info.AddValue("_allianceName", _allianceName);
            info.AddValue("_enemyAllianceNames", _enemyAllianceNames);
            info.AddValue("_chosenWeapons", _chosenWeapons);
            info.AddValue("NumCPUEnemies", NumCPUEnemies);
            info.AddValue("HardcoreMode", HardcoreMode);
        }
        #endregion
    }
}
