namespace BrariVan.Utility.CodeGeneration
{
    /// <summary>
    /// Holds the namespace of the code-generation utilities, which the data access imports.
    /// </summary>
    internal static class CodeGenerationNamespace
    {
    }
}
