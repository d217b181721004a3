/*
 * Declares a virtual directory contract that exposes its parent site and paths, and lets callers
 * add, read and remove script maps.
 */
namespace Solbetec.LDRConfigurator
{
    public interface IIISVirtualDir
    {
        IIISScriptMap AddScriptMap(string extension, string scriptProcessor);

        IIISSite Parent { get; }
        string Path { get; }
        string PhysicalPath { get; }

        void ReadScriptMaps();
        void RemoveFromParent();
        void RemoveScriptMap(IIISScriptMap scriptMap);
    }
}
