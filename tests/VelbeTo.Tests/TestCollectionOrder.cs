using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("VelbeTo.Tests.TestCollectionOrder", "VelbeTo.Tests")]

namespace VelbeTo.Tests
{
    /// <summary>
    /// Runs the test classes in the order of their names. The classes share the two example sites, and some leave
    /// state behind (a saved serial number, deployed objects), so the order must not depend on the assembly's build.
    /// </summary>
    public class TestCollectionOrder : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
    }
}
