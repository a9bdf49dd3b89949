namespace Formulation.Formulation703
{
    /*
     * These host our Unmanaged dll static methods
     */
    public interface IForm32
    {
        /// <summary>
        /// The int return is the status from the unmanaged call.
        /// </summary>
        int Formulate32(string formulationPath);

        /// <summary>
        /// This unpacks the colorant file to a directory.
        /// </summary>
        int DecompressColorantXCCFile(string sourcePath, string destinationPath);

    }
}
