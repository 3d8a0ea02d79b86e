using System;

namespace WelvaDex.Core.REST
{
    /// <summary>
    /// Streamelés állapot eseményargumentuma.
    /// </summary>
    public class DownloadStateEventArgs : EventArgs
    {
        #region Public Properties

        /// <summary>
        /// Teljes feltöltési méret.
        /// </summary>
        public Int64 Total { get; internal set; }

        /// <summary>
        /// A pillanatban feltöltésre kerülő rész mérete.
        /// </summary>
        public Int64 Current { get; internal set; }

        /// <summary>
        /// Pillanatnyi feltölés adatai alapján számított átvitel százalék.
        /// </summary>
        public Double Percentage => Math.Round((100 * Current) / (double)Total);

        #endregion Public Properties
    }
}
