/*
 * Four independent flags allowing or denying reads and writes of the enabled state and of the
 * configuration; the type is marked Obsolete.
 */
namespace FeatureGenerics.DataHandler
{
    using System;

    [Obsolete("We should handle the privileges different for the classes that now use this container")]
    public class PrivilegesData
    {
        public bool AllowEnabledRead { get; set; }

        public bool AllowEnabledWrite { get; set; }

        public bool AllowConfigurationRead { get; set; }

        public bool AllowConfigurationWrite { get; set; }
    }
}
