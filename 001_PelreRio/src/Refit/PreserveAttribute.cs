namespace PelreRioRefitInternalGenerated
{
    /// <summary>
    /// Keeps the generated Refit clients from being removed by the linker.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    sealed class PreserveAttribute : System.Attribute
    {
        public bool AllMembers;

        public bool Conditional;
    }
}
