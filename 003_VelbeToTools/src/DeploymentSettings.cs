/*
 * Holds the settings for one deployment as a serializable object: whether deploy is supported, the
 * staging target, how files are deployed, which kinds of content are included, and Windows
 * credentials for file deployment. The constructor sets every bool to false, TargetServerId to -1
 * and FileDeploymentMethod to "all". All other string properties stay null until set.
 */
using System;

namespace VelbeTo.Tools
{
    [Serializable]
    public class DeploymentSettings
    {

        public DeploymentSettings()
        {
            SupportsDeploy = false;

            UsingEvtenexStagingSetup = false;
            // Starts at -1, not at the int default of 0.
            TargetServerId = -1;

            // "all" is the only method value given in this class. Any other value must be assigned
            // by the caller.
            FileDeploymentMethod = "all";
            FileDeploymentRunAsAnotherUser = false;

            HasFilesInDeployment = false;
            HasKenticoObjectsInDeployment = false;
            HasDatabaseObjectsInDeployment = false;
        }

        public bool SupportsDeploy { get; set; }


        public bool UsingEvtenexStagingSetup { get; set; }
        public int TargetServerId { get; set; }
        public string StagingServerAuthenticationMethod { get; set; }
        public string StagingServerName { get; set; }
        public string StagingServerUsername { get; set; }
        public string StagingServerUrl { get; set; }
        public string StagingServerError { get; set; }
        public string FileDeploymentMethod { get; set; }



        //Deployment Options

        public bool HasFilesInDeployment { get; set; }
        public bool HasKenticoObjectsInDeployment { get; set; }
        public bool HasDatabaseObjectsInDeployment { get; set; }



        /*
         * File Deployment Properties
         */


        public string FileDeploymentTempFolder { get; set; }
        /// <summary>
        /// When false, the Windows domain, username and password below are set but not required by
        /// anything in this class.
        /// </summary>
        public bool FileDeploymentRunAsAnotherUser { get; set; }
        public string WindowsDomain { get; set; }
        public string WindowsUsername { get; set; }
        /// <summary>
        /// The password is a plain string property and is serialized along with the rest of the
        /// object.
        /// </summary>
        public string WindowsPassword { get; set; }
    }
}
