namespace EldeLix.Tests;

/// <summary>
/// Tests that read or write the config folder beside the test binaries run one at a time.
/// </summary>
[CollectionDefinition("config", DisableParallelization = true)]
public class ConfigCollection
{
}
