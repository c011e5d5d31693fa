/*
 * Chooses a data-access implementation at run time. The VersionsMode value, read from
 * config/sys.config under the application root, names a sub-namespace of the vallaTro.DAL
 * assembly. Each Create_ method joins that value with a fixed class name, hands it to
 * CreateInstance to build the object by reflection, and casts the result to its interface. The
 * mode is read once, when the class is first used, so all factory methods share one mode for as
 * long as the type stays loaded.
 */
using System;
using System.Web.Hosting;
using vallaTro.Helper;

namespace vallaTro.DALFactory
{	
	/// <summary>
	/// Abstract Factory DAL Object Creator.
	/// </summary>
	public sealed class DALFactory
	{
        /// <summary>
        /// This is set during type initialization, before any member is first used. If reading the
        /// config throws here, the error surfaces as a TypeInitializationException, and the type
        /// stays unusable for the rest of the app domain.
        /// </summary>
        private static readonly string baseConnMode = iGetConnMode;

        /// <summary>
        /// 数据库访问类型
        /// </summary>
        public static string iGetConnMode
        {
            // Unlike baseConnMode, this getter rereads and parses the file on every access. It
            // therefore shows edits made after start-up, while the factory methods keep the first
            // value.
            get {
                // The path rests on HostingEnvironment.ApplicationPhysicalPath, which is only set
                // under ASP.NET hosting. Trim strips whitespace around the node text, so an
                // indented value still yields a usable namespace part.
                return XMLHelper.GetXmlNodeByXpath(System.IO.Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "config/sys.config"),  "//sys_versions//VersionsMode").InnerText.Trim(); 
            }
        }

        #region CreateInstance

        /// <summary>
        /// The name is resolved inside the assembly named "vallaTro.DAL", so the caller passes the
        /// part after that prefix, e.g. "Mode.DAL_vallaTro_User" becomes
        /// "vallaTro.DAL.Mode.DAL_vallaTro_User" (where Mode stands for the configured
        /// VersionsMode).
        /// </summary>
        public static object CreateInstance(string ClassNamespace)
        {
            // Only the load and the create sit inside this try. The callers' casts run outside it.
            try
            {
                string _ClassSpace = "vallaTro.DAL";
                // Assembly.CreateInstance returns null rather than throwing when no type of that
                // exact, case-sensitive name exists. A wrong mode or class name therefore yields
                // null, and the callers' casts pass that null on unchanged.
                return System.Reflection.Assembly.Load(_ClassSpace).CreateInstance(_ClassSpace + "." + ClassNamespace);
            }
            catch (Exception ex)
            {
                // Any failure, such as the assembly not loading or a constructor throwing, is
                // passed on with the class name and its cause.
                throw new InvalidOperationException("vallaTro.DAL." + ClassNamespace + " could not be created.", ex);
            }
        }

        #endregion

        //创建DAL
        #region Create_IDAL_vallaTro_DBExecute Object and IDAL_vallaTro_DBExecute

        public static IDAL._IDAL_vallaTro_DBExecute Create_IDAL_vallaTro_DBExecute()
        {
            // This class name starts with an underscore, unlike the others, so the matching class
            // in each mode namespace must carry that underscore.
            return (IDAL._IDAL_vallaTro_DBExecute)DALFactory.CreateInstance(baseConnMode + "._DAL_vallaTro_DBExecute");
        }

        #endregion

        #region Create_IDAL_vallaTro_Channel Object and IDAL_vallaTro_Channel

        /// <summary>
        /// The cast below is outside CreateInstance's try. An object that does not implement the
        /// interface raises a plain InvalidCastException, not the wrapped
        /// InvalidOperationException.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Channel Create_IDAL_vallaTro_Channel()
        {
            // If VersionsMode reads Mode, this passes Mode.DAL_vallaTro_Channel, and the full type
            // name becomes vallaTro.DAL.Mode.DAL_vallaTro_Channel.
            return (IDAL.IDAL_vallaTro_Channel)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Channel");
        }

        #endregion

        #region Create_IDAL_vallaTro_Channel_CustomFields Object and IDAL_vallaTro_Channel_CustomFields

        /// <summary>
        /// Each call constructs a new object. Nothing is cached between calls.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Channel_CustomFields Create_IDAL_vallaTro_Channel_CustomFields()
        {
            return (IDAL.IDAL_vallaTro_Channel_CustomFields)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Channel_CustomFields");
        }

        #endregion

        #region Create_IDAL_vallaTro_Content Object and IDAL_vallaTro_Content

        /// <summary>
        /// Every call repeats the assembly lookup and the reflective constructor call.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Content Create_IDAL_vallaTro_Content()
        {
            return (IDAL.IDAL_vallaTro_Content)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Content");
        }

        #endregion

        #region Create_IDAL_vallaTro_Custom_Pages Object and IDAL_vallaTro_Custom_Pages

        /// <summary>
        /// The class name is joined to the cached mode with a dot, so the mode must not end in one.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Custom_Pages Create_IDAL_vallaTro_Custom_Pages()
        {
            return (IDAL.IDAL_vallaTro_Custom_Pages)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Custom_Pages");
        }

        #endregion

        #region Create_IDAL_vallaTro_Custom_Tags Object and IDAL_vallaTro_Custom_Tags

        /// <summary>
        /// A null result here means the type was not found in the mode's namespace.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Custom_Tags Create_IDAL_vallaTro_Custom_Tags()
        {
            return (IDAL.IDAL_vallaTro_Custom_Tags)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Custom_Tags");
        }

        #endregion

        #region Create_IDAL_vallaTro_Dict Object and IDAL_vallaTro_Dict

        /// <summary>
        /// The same pattern applies: mode prefix, fixed class name, cast to the matching interface.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Dict Create_IDAL_vallaTro_Dict()
        {
            return (IDAL.IDAL_vallaTro_Dict)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Dict");
        }

        #endregion

        #region Create_IDAL_vallaTro_Extend_Blogroll Object and IDAL_vallaTro_Extend_Blogroll

        /// <summary>
        /// If the class exists but lacks a public parameterless constructor, CreateInstance fails,
        /// and the catch wraps the error with the class name.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Extend_Blogroll Create_IDAL_vallaTro_Extend_Blogroll()
        {
            return (IDAL.IDAL_vallaTro_Extend_Blogroll)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Extend_Blogroll");
        }

        #endregion

        #region Create_IDAL_vallaTro_Plugs_Comment Object and IDAL_vallaTro_Plugs_Comment

        public static IDAL.IDAL_vallaTro_Plugs_Comment Create_IDAL_vallaTro_Plugs_Comment()
        {
            return (IDAL.IDAL_vallaTro_Plugs_Comment)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Plugs_Comment");
        }

        #endregion

        #region Create_IDAL_vallaTro_Plugs_Digg Object and IDAL_vallaTro_Plugs_Digg

        public static IDAL.IDAL_vallaTro_Plugs_Digg Create_IDAL_vallaTro_Plugs_Digg()
        {
            return (IDAL.IDAL_vallaTro_Plugs_Digg)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Plugs_Digg");
        }

        #endregion

        #region Create_IDAL_vallaTro_Plugs_Guestbook Object and IDAL_vallaTro_Plugs_Guestbook

        /// <summary>
        /// Renaming the DAL class requires changing only this string, since the type is found by
        /// name alone.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Plugs_Guestbook Create_IDAL_vallaTro_Plugs_Guestbook()
        {
            return (IDAL.IDAL_vallaTro_Plugs_Guestbook)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Plugs_Guestbook");
        }

        #endregion

        #region Create_IDAL_vallaTro_Special Object and IDAL_vallaTro_Special

        public static IDAL.IDAL_vallaTro_Special Create_IDAL_vallaTro_Special()
        {
            return (IDAL.IDAL_vallaTro_Special)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Special");
        }

        #endregion

        #region Create_IDAL_vallaTro_Upload Object and IDAL_vallaTro_Upload

        /// <summary>
        /// No compile-time check links this string to an existing class. A typo shows up only at
        /// run time, as null.
        /// </summary>
        public static IDAL.IDAL_vallaTro_Upload Create_IDAL_vallaTro_Upload()
        {
            return (IDAL.IDAL_vallaTro_Upload)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_Upload");
        }

        #endregion

        #region Create_IDAL_vallaTro_User Object and IDAL_vallaTro_User

        public static IDAL.IDAL_vallaTro_User Create_IDAL_vallaTro_User()
        {
            return (IDAL.IDAL_vallaTro_User)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_User");
        }

        #endregion

        #region Create_IDAL_vallaTro_WeiXin_Dial Object and IDAL_vallaTro_WeiXin_Dial

        /// <summary>
        /// The WeiXin classes are found in the same mode namespace as the rest.
        /// </summary>
        public static IDAL.IDAL_vallaTro_WeiXin_Dial Create_IDAL_vallaTro_WeiXin_Dial()
        {
            return (IDAL.IDAL_vallaTro_WeiXin_Dial)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_WeiXin_Dial");
        }

        #endregion

        #region Create_IDAL_vallaTro_WeiXin_Menu Object and IDAL_vallaTro_WeiXin_Menu

        public static IDAL.IDAL_vallaTro_WeiXin_Menu Create_IDAL_vallaTro_WeiXin_Menu()
        {
            return (IDAL.IDAL_vallaTro_WeiXin_Menu)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_WeiXin_Menu");
        }

        #endregion

        #region Create_IDAL_vallaTro_WeiXin_PushMsg Object and IDAL_vallaTro_WeiXin_PushMsg

        /// <summary>
        /// The returned object's lifetime belongs to the caller.
        /// </summary>
        public static IDAL.IDAL_vallaTro_WeiXin_PushMsg Create_IDAL_vallaTro_WeiXin_PushMsg()
        {
            return (IDAL.IDAL_vallaTro_WeiXin_PushMsg)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_WeiXin_PushMsg");
        }

        #endregion

        #region Create_IDAL_vallaTro_WeiXin_User Object and IDAL_vallaTro_WeiXin_User

        public static IDAL.IDAL_vallaTro_WeiXin_User Create_IDAL_vallaTro_WeiXin_User()
        {
            // Like the others, this uses the cached baseConnMode, not a fresh read of the config.
            return (IDAL.IDAL_vallaTro_WeiXin_User)DALFactory.CreateInstance(baseConnMode + ".DAL_vallaTro_WeiXin_User");
        }

        #endregion
    }
}
