using System.IO;
using System.Linq;
using StickmenServer;
using Xunit;

namespace Stickmen.Tests {

    public class LoginTests {
        [Fact]
        public void LoginWalksFromOnLoginToTheStudentScene() {
            FakeServer server = FakeServer.Start();
            string data = App.NewData();
            string output = App.Run(server, data, App.Login("student1", "pass1").Concat(new[] { "show" }).ToArray());
            Assert.Contains("scene: StudentMain", output);
            Assert.True(File.Exists(Path.Combine(data, "cookie")));
            Assert.Contains(Directory.GetFiles(data, "*.xml", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("ImageTarget"));
        }
    }
}
