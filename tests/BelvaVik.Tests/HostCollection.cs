using Xunit;

/// <summary>Tests that share the host's files and the library's static state run one at a time.</summary>
[CollectionDefinition("host")]
public class HostCollection
{
}
