/*
 * Builds the per-user folder paths "<user profile>\.Tramitedoc\" and its "logs\" subfolder.
 * Creating an instance makes sure the logs folder exists. Directory.CreateDirectory also creates a
 * missing .Tramitedoc parent, so one call covers both folders.
 */
using System;
using Newtonsoft.Json;
using Tramitedoc.logic.bean;
using System.Resources;
using LogUtil;
using System.IO;
using Tramitedoc.logic.util;

namespace Tramitedoc.logic.service
{
    public class ServiceUtils
    {
        private string userFolderRoot
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\"; }
        }

        public string userFolderPath
        {
            get { return userFolderRoot + userFolderName + "\\"; }
        }
        public string userFolderPathLogs
        {
            get { return userFolderPath + "logs\\"; }
        }

        private string userFolderName = ".Tramitedoc";

        public ServiceUtils()
        {
            if (!Directory.Exists(userFolderPathLogs)) {
                Directory.CreateDirectory(userFolderPathLogs);
            }
        }
    }
}
