using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SelnoRa.Tests")]
