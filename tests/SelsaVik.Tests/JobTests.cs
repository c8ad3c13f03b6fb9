using Xunit;

namespace SelsaVik.Tests
{
    public class JobTests
    {
        [Fact]
        public void Start_BuildsMenuGroupsAndRecommendedFromTheCatalogue()
        {
            using var app = new AppOnPhone();
            var printed = app.Printed();
            Assert.Contains("toast (7s): Welcome back!", printed);
            Assert.Contains("toast (5s): Tap a cover to read a story.", printed);
            Assert.Contains("ad: banner ca-app-pub-5550001110000004/1000000001", printed);
            Assert.Contains("== alert: Announcements", printed);
            Assert.Contains("btnCreditLeft image=Diamond10", printed);
            Assert.Contains("btnMenuToggle image=Menu", printed);
            foreach (var group in new[] { "\"Favorites\"", "\"Recommended\"", "\"Animals\"", "\"Bedtime\"", "\"Fairy Tales\"" })
            {
                Assert.Contains(group, printed);
            }
            Assert.Contains("\"Moon Castle\"", printed);
            Assert.DoesNotContain("\"Secret Garden\"", printed);
        }
    }
}
