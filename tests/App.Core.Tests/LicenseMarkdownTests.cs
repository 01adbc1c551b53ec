using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.LicenseModel;

namespace App.Core.Tests;

public class LicenseMarkdownTests
{
    private static readonly IPackageInfoSerializationFormat Markdown = PackageInfoSerialization.Markdown;

    [Fact]
    public async Task PackageMarkdownIsReadBackAsWritten()
    {
        var package = new PackageInfo("LiteDB", "5.0.21",
            new LicenseInfo(new Uri("https://example.org/mit"), "MIT", "Permission is hereby granted: free of charge."),
            projectUrl: "https://example.org/litedb");
        var stream = new MemoryStream();

        await Markdown.NewPackageInfoWriter().Write(package, stream);
        // The writer leaves the stream at its end, so it is rewound; without this the reader would
        // start past the written text.
        stream.Position = 0;
        var read = await Markdown.NewPackageInfoReader().Read(stream);

        Assert.Equal(("LiteDB", "5.0.21", "https://example.org/litedb"), (read.Identity, read.Version, read.ProjectUrl));
        Assert.Equal(("MIT", new Uri("https://example.org/mit")), (read.LicenseType, read.LicenseUrl));
        Assert.Equal(package.License.Text, read.License.Text);
    }

    [Fact]
    public async Task OverviewGroupsPackagesByLicenseAndReadsBack()
    {
        var mit = new LicenseInfo(null, "MIT", null);
        var packages = new[]
        {
            new PackageInfo("Refit", "16.4.0", mit),
            new PackageInfo("NLog", "6.2.2", new LicenseInfo(null, "BSD-3-Clause", null)),
            new PackageInfo("LiteDB", "5.0.21", mit),
        };
        var writer = new StringWriter();

        await Markdown.NewOverviewWriter().Write(packages, writer);
        var read = await Markdown.NewOverviewReader().Read(new StringReader(writer.ToString()));

        // Packages were written as Refit, NLog, LiteDB but come back as NLog (BSD-3-Clause) and
        // then LiteDB and Refit (MIT), so the reader yields them grouped by licence, not in input
        // order.
        Assert.Equal(new[] { "NLog 6.2.2 BSD-3-Clause", "LiteDB 5.0.21 MIT", "Refit 16.4.0 MIT" },
                     read.Select(p => $"{p.Identity} {p.Version} {p.LicenseType}"));
    }

    [Fact]
    public async Task PackageMarkdownWithoutIdentityIsRejected()
    {
        // A version line and licence text are present but no identity line, which alone makes the
        // reader throw.
        var markdown = "PackageInfo.Version: 1.0.0\n...\ntext";

        await Assert.ThrowsAsync<FormatException>(() => Markdown.NewPackageInfoReader().Read(new StringReader(markdown)));
    }
}
