namespace SYVIRO.Models.Enums
{
    /// <summary>
    /// Тип тока на оборудовании (аварийный или допустимый)
    /// </summary>
    public enum ETypeTerminalCurrent
    {
        /// <summary>
        /// аварийный
        /// </summary>
        Emergency = 1,
        /// <summary>
        /// допустимый
        /// </summary>
        Permissible = 2,
        /// <summary>
        /// ДДТН, длительный
        /// </summary>
        Ddtn = Permissible,
        /// <summary>
        /// Alias of Permissible (2), like Ddtn.
        /// </summary>
        Long = Permissible,
        /// <summary>
        /// АДТН, максимальный
        /// </summary>
        Adtn = Emergency,
        /// <summary>
        /// Alias of Emergency (1), like Adtn. The default 0 matches no member.
        /// </summary>
        Maximum = Emergency
    }
}
