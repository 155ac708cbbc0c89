namespace Agilent.SA.BackusDsp
{
    /// <summary>
    /// Correction applied with a window: Amplitude makes the window's mean 1 (a tone keeps its
    /// amplitude), Density makes its mean square 1 (noise density keeps its level).
    /// </summary>
    public enum WindowCorrType
    {
        None,
        Amplitude,
        Density
    }
}
