/*
 * Opens the help file in the program's start folder at the index keyword held in the shared
 * strChmIndex, which callers set before asking; with no help file present nothing happens.
 */
using System.IO;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    public static class CGlobalDefine
    {
        /// <summary>帮助文件中当前页面的主题</summary>
        public static string strChmIndex = "";

        /// <summary>打开程序目录下的帮助文件D-COM.chm,定位到strChmIndex</summary>
        public static void ChmHelpSet(Control parent)
        {
            string chm = Path.Combine(Application.StartupPath, "D-COM.chm");
            if (File.Exists(chm))
                Help.ShowHelp(parent, chm, HelpNavigator.KeywordIndex, strChmIndex);
        }
    }
}
