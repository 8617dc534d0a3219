namespace Definitions {

    /// <summary>
    /// Gives one shared instance for equal names.
    /// </summary>
    public class NameResolver {
        public string Resolve(string name) => string.Intern(name);
    }
}
