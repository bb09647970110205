/*
 * Abstraction for opening a named asset as a readable stream.
 */
using System.IO;

namespace QuizApp.Services
{
    public interface IAssetsReader
    {
        Stream Open(string name);
    }
}
