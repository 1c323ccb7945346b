using System;
using System.IO;
using System.Xml.Serialization;

namespace DalroBex.Common
{
    /// <summary>
    /// XML序列化
    /// </summary>
    public class SerializerUtil
    {
        /// <summary>
        /// 从XML文件读取对象
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="type">对象类型</param>
        /// <returns></returns>
        public static object LoadXml(string path, Type type)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return new XmlSerializer(type).Deserialize(fs);
            }
        }
    }
}
