// Lets the tests use the host's scene and prefab builders.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
