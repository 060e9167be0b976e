using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests {
public class OnlineTests : GameTest {
  ITestOutputHelper o; public OnlineTests(ITestOutputHelper o){this.o=o;}
  [Fact] public void Probe() {
    Start(); FB.SetAccount("{\"id\":\"100\",\"name\":\"Ann Lee\",\"friends\":[{\"id\":\"200\",\"name\":\"Bob\"}]}");
    Play(1, 650, 2);
    o.WriteLine(Do("tap Start", "wait 3"));
    o.WriteLine(Do("tap Share"));
    o.WriteLine(Do("wait 3"));
    o.WriteLine("posts " + FB.Posts.Count);
    o.WriteLine(Do("tap Share"));
    o.WriteLine("posts " + FB.Posts.Count);
    o.WriteLine(Do("tap Close"));
    o.WriteLine(string.Join("\n", Engine.Errors.Select(e => e.ToString())));
  }
}}
