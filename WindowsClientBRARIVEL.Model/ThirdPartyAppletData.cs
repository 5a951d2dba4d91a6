using System;

namespace WindowsClientBRARIVEL.Model
{
    /// <summary>
    /// Data a third-party applet (SkillSight, CourseSight) keeps for a card read; Details holds the
    /// applet's own document, XML or JSON.
    /// </summary>
    public class ThirdPartyAppletData
    {
        private Guid _id;
        private string _appletName;
        private string _details;

        public ThirdPartyAppletData() { }

        public Guid Id { get => _id; set => _id = value; }
        public string AppletName { get => _appletName; set => _appletName = value; }
        public string Details { get => _details; set => _details = value; }
    }
}
