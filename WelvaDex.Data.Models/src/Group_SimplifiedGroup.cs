using System;

namespace WelvaDex.Data.Models
{
    /// <summary>
    /// Représente une version allégée d'un groupe formée uniquement des données de base
    /// </summary>
    public class SimplifiedGroup : ModelBase
    {
        /// <summary>
        /// Nom du groupe
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// État du groupe
        /// </summary>
        public GroupState State { get; set; }
        /// <summary>
        /// Type du groupe (Professionnel, familial, association...)
        /// </summary>
        public GroupKind Kind { get; set; }
        /// <summary>
        /// Adresse IP du serveur Asterisk, sur lequel le groupe est hébergé
        /// </summary>
        public string AsteriskServerIP { get; set; }
        /// <summary>
        /// May be null when the group has no picture set.
        /// </summary>
        public Media Picture { get; set; }
    }  

    /// <summary>
    /// Zero means no kind set; the default of a fresh instance.
    /// </summary>
    public enum GroupKind
    {
        none = 0,
        family = 1,
        business = 2,
        association = 3

    }

    /// <summary>
    /// Zero is the default for a group whose state was never set.
    /// </summary>
    public enum GroupState
    {
        none = 0,
        sleeping = 1,
        stopped = 2
    }

    /// <summary>
    /// Numbers travel as integers in JSON, so existing values must not be renumbered.
    /// </summary>
    public enum PlatformKind
    {
        none = 0,
        mpns = 1, // PUSH sur windows phone
        wns = 2,  // PUSH sous windows8x
        apns = 3, // Apple PUSH
        gcm = 4, // PUSH sur terminaux Android
    }
}
