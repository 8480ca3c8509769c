using System;
using System.Collections.Generic;

using Zentevik.Pronto.Common;

using Zentevik.Pronto.Editor.CFInterfaces;                               //20061005

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Summary description for ScriptInclude.
    /// </summary>
    [Serializable()]
    public class ScriptInclude : Include,ICfScriptInclude
    {
        /// <summary>
        /// Default is false. It is copied by CreateCopy and has no other effect in this class.
        /// </summary>
        bool autoinclude;
        /// <summary>
        /// The constructor function for ScriptInclude.
        /// </summary>
        /// <param name="dataManager">The parent datamanager instance.</param>
        /// <param name="id">The id of this scriptInclude.</param>
        public ScriptInclude(DataManager dataManager, uint id) : base(dataManager, id)
        {
        }

        /// <summary>
        /// Returns whether the included library script is protected.
        /// </summary>
        public bool Encrypted
        {
            get
            {
                // Throws when the included library object is not a LibraryScript, because the cast
                // then gives null.
                LibraryScript libscript = this.LibraryObject as LibraryScript;

                return libscript.Protected;
            }
        }

        public bool AutoInclude
        {
            get { return autoinclude; }
            set { autoinclude = value; } 
        }

        /// <summary>
        /// Method that returns the elementType of this element
        /// </summary>
        public override ElementType ElementType
        {
            get { return ElementType.ScriptInclude; }
        }


        /// <summary>
        /// This method creates a copy of ScriptInclude send to the Solution built by datamanager: nothing internal to be handled. 
        /// </summary>
        /// <param name="usedatamanager">The datamanager instance in case of copy between projects</param>
        /// <returns>The ScriptInclude that is created</returns>
        public override Element CreateCopy(DataManager usedatamanager)
        {
            if (usedatamanager == null)
                return null;

            // The copy refers to the same library object; the library itself is not duplicated.
            ScriptInclude scriptIncludeCopy = usedatamanager.CreateScriptInclude(this.LibraryObject as LibraryScript);

            scriptIncludeCopy.AutoInclude = this.AutoInclude;

            return scriptIncludeCopy;
        }
        /// <summary>
        ///  This method creates a copy of ScriptInclude send to the Solution built by datamanager: nothing internal to be handled. 
        /// </summary>
        /// <param name="usedatamanager">the datamanager instance</param>
        /// <param name="substitutiontable">The substitution table.</param>
        /// <returns>The scriptinclude </returns>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            // The substitution table is ignored: an include holds no links that need remapping.
            return this.CreateCopy(usedatamanager);
        }
    }
}
