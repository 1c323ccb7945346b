/*
 * XML-serializable holder of client settings: site and web addresses, the upload page, the update
 * version and update addresses, the backup path, and image and login addresses. These are loaded
 * through SerializerUtil.LoadXml from files in a sysconfig folder beside the executable. Each
 * property just wraps its private field. GetConfig() loads sysconfig.xml once and caches it in the
 * static config field. GetConfig(name) loads the named file on every call and overwrites that same
 * field, so a later GetConfig() returns the last file loaded.
 */
using System;
using DalroBex.Common;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DalroBex.Config
{
    /// <summary>
    /// An XmlRoot with no name makes the root element name default to the class name, SysConfig.
    /// </summary>
    [Serializable, XmlRoot()]
    public class SysConfig
    {
        /// <summary>
        /// Appended directly to Application.StartupPath, which has no trailing separator, so this
        /// constant supplies the backslashes on both sides.
        /// </summary>
        private const string SystemConfigFolder = @"\sysconfig\";
        /// <summary>
        /// One cached instance for the whole process, shared by both GetConfig overloads.
        /// </summary>
        private static SysConfig config = null;
        private string siteIndex;
        private string siteHost;
        private string upMediaPath;
        private string updateNumber;
        private string getUpdateNumberPath;
        private string getUpdateFile;
        private string backUpPath;
        private string guanWang;
        private string fyImage;
        private string webImLoginPath;

        /// <summary>
        /// 系统首页地址
        /// </summary>
        [XmlElement()]
        public String SiteIndex
        {
            get { return siteIndex; }
            set { siteIndex = value; }
        }

        /// <summary>
        /// 系统Web首页
        /// </summary>
        public String SiteHost
        {
            // Even without [XmlElement], XmlSerializer maps a public read/write property like this
            // one to an element of the same name.
            get { return siteHost; }
            set { siteHost = value; }
        }

        /// <summary>
        /// 上传文件处理页面
        /// </summary>
        [XmlElement()]
        public String UpMediaPath
        {
            get { return upMediaPath; }
            set { upMediaPath = value; }
        }

        /// <summary>
        /// 客户端文件版本
        /// </summary>
        [XmlElement()]
        public String UpdateNumber
        {
            get { return updateNumber; }
            set { updateNumber = value; }
        }

        /// <summary>
        /// 获取客户端版本号地址
        /// </summary>
        [XmlElement()]
        public String GetUpdateNumberPath
        {
            get { return getUpdateNumberPath; }
            set { getUpdateNumberPath = value; }
        }

        /// <summary>
        /// 获取更新文件地址
        /// </summary>
        [XmlElement()]
        public String GetUpdateFile
        {
            get { return getUpdateFile; }
            set { getUpdateFile = value; }
        }

        /// <summary>
        /// 更新文件备份地址
        /// </summary>
        [XmlElement()]
        public String BackUpPath
        {
            get { return backUpPath; }
            set { backUpPath = value; }
        }

        /// <summary>
        /// 官网地址
        /// </summary>
        [XmlElement()]
        public String GuanWang
        {
            get { return guanWang; }
            set { guanWang = value; }
        }

        /// <summary>
        /// 反映图片地址
        /// </summary>
        [XmlElement()]
        public String FyImage
        {
            get { return fyImage; }
            set { fyImage = value; }
        }

        /// <summary>
        /// WebIm系统登录地址
        /// </summary>
        [XmlElement()]
        public String WebImLoginPath
        {
            get { return webImLoginPath; }
            set { webImLoginPath = value; }
        }

        /// <summary>
        /// 获取系统默认配置
        /// </summary>
        /// <returns></returns>
        public static SysConfig GetConfig()
        {
            // After the first successful load the file is not read again, so edits to
            // sysconfig.xml made while the program runs go unseen here.
            if (config != null)
            {
                return config;
            }

            // This instance only supplies the type passed to LoadXml and is replaced by the loaded
            // object on the next line.
            config = new SysConfig();
            // If LoadXml returns something that is not a SysConfig, "as" yields null, config stays
            // null, and the next call tries the file again.
            config = SerializerUtil.LoadXml(Application.StartupPath + SystemConfigFolder + "sysconfig.xml", config.GetType()) as SysConfig;
            return config;
        }

        /// <summary>
        /// 获取指定的配置文件
        /// </summary>
        /// <param name="configname"></param>
        /// <returns></returns>
        public static SysConfig GetConfig(string configname)
        {
            if (config == null)
            {
                // Needed only so config.GetType() on the next line has an instance to call.
                config = new SysConfig();
            }
            // Replaces the shared cache, so callers holding the earlier object keep it while new
            // GetConfig() calls get this one.
            config = SerializerUtil.LoadXml(Application.StartupPath + SystemConfigFolder + configname, config.GetType()) as SysConfig;
            return config;
        }
    }
}
