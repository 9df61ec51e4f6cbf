/*
 * Exposes the experiment id and variant id from the server configuration. Each property returns
 * String.Empty while the configuration, or for VariantId its nested variant, is not loaded.
 */
using System;

namespace Belrino.Mahjong
{
    /// <summary>
    /// In-game access give access to properties configured in json-configuration onto the server.
    /// </summary>
    public class ExperimentConfiguration : BaseConfiguration<ExperimentConfiguration.ExperimentConfigurationWrapper>
    {
        public class ExperimentConfigurationWrapper
        {
            public string id;
            public VariantWrapper variant;
        }

        public class VariantWrapper
        {
            public string id;
        }

        public string ExperimentId { get { return configuration != null ? configuration.id : String.Empty; } }
        /// <summary>
        /// Both the configuration and its variant must be non-null; otherwise the result is
        /// String.Empty.
        /// </summary>
        public string VariantId { get { return configuration != null && configuration.variant != null ? configuration.variant.id : String.Empty; } }
    }
}
