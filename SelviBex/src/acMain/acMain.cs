namespace SelviBex.acMain
{
    /// <summary>
    /// Basis der Klassen, welche die gemeinsamen Felder von mInitialize verwenden.
    /// </summary>
    class acMain : ToolMain.mInitialize
    {
    }
}
