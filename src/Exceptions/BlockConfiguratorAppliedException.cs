using System;

namespace TelneBex.Exceptions
{
    /// <summary>
    /// Thrown when a picked device block has texts hidden by the Block Configurator.
    /// </summary>
    public class BlockConfiguratorAppliedException : Exception
    {
        public BlockConfiguratorAppliedException()
        {
        }
    }
}
