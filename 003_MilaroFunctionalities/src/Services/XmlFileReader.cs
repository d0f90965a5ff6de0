/*
 * Deserializes an XML file into T with XmlSerializer. Problems come back as a FileManagementError
 * on the left of the Either, and a read object comes back on the right, instead of an exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Milaro.Core.Models;
using LanguageExt;

namespace Milaro.Functionalities.Services
{
    public class XmlFileReader
    {
        public Either<FileManagementError, T> Read<T>(string filePath)
        {
            // Null, empty or whitespace-only paths are rejected before the file system is touched.
            if (filePath == null || filePath.Trim().Length == 0)
            {
                return new FileManagementError
                {
                    Message = "Error Reading XML file with path : " + filePath
                };
            }

            try
            {
                var deserializer = new XmlSerializer(typeof(T));
                using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                using var reader = new StreamReader(fileStream);
                return (T) deserializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                // Any failure, whether opening, reading or deserializing the file, becomes an
                // error that carries the path and the exception message.
                return new FileManagementError
                {
                    Message = "Error Reading XML file with path : " + filePath + ". " + ex.Message
                };
            }
        }
    }
}
