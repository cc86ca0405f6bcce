using System.IO;
using System.Linq;

namespace MVL.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Имя файла без символов, недопустимых в именах файлов
        /// </summary>
        public static string RefineFileName(string fileName)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string(fileName.Select(x => invalid.Contains(x) ? '_' : x).ToArray());
        }
    }

    public static class Const
    {
        /// <summary>Значение вне допустимого диапазона в отчётах</summary>
        public const string MaxText = "> max";
    }
}
