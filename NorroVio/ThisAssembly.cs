internal sealed class ThisAssembly
{
    internal const string AssemblyProduct = "NorroVio";
    internal const string AssemblyCopyright = "Copyright © 2002-2022, Northwind Labs, LLC. All rights reserved.";
    internal const string AssemblyConfiguration = "Debug";
    internal const string AssemblyVersion = "5.0.4.157";
    internal const string AssemblyFileVersion = "5.0.4.157";
    internal const string AssemblyInformationalVersion = "5.0.4.157";

    /// <summary>
    /// The private constructor blocks instantiation from outside the class, since only the
    /// constants are meant to be used.
    /// </summary>
    private ThisAssembly()
    {
    }
}
