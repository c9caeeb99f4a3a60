/*
 * Holds one file to upload: a data stream with the form field name, the file name and the MIME
 * content type. The path-based constructors open the file for reading and keep only its name,
 * without the directory.
 */
using System.IO;

namespace Krystalware.UploadHelper
{
    public class UploadFile
    {
        private Stream _data;
        private string _fieldName;
        private string _fileName;
        private string _contentType;
    
        public UploadFile(Stream data, string fieldName, string fileName, string contentType)
        {
            _data = data;
            _fieldName = fieldName;
            _fileName = fileName;
            _contentType = contentType;
        }
    
        /// <summary>
        /// Opens the file at once with File.OpenRead, so a missing or locked file throws here. Only
        /// the final path component is kept as FileName.
        /// </summary>
        public UploadFile(string fileName, string fieldName, string contentType)
            : this(File.OpenRead(fileName), fieldName, Path.GetFileName(fileName), contentType)
        {
            
        }
    
        /// <summary>
        /// Leaves FieldName null and marks the content as generic binary.
        /// </summary>
        public UploadFile(string fileName)
            : this(fileName, null, "application/octet-stream")
        {
            
        }
    
        public virtual Stream Data
        {
            get { return _data; }
            set { _data = value; }
        }
    
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }
    
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
    
        public string ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }    
    }
}
