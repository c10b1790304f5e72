namespace CALBEREL.Atlas.Tests { public class Placeholder { [Xunit.Fact] public void Builds() { } } }
