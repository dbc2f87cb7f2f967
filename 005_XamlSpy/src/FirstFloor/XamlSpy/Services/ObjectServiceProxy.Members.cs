namespace FirstFloor.XamlSpy.Services {

    public partial class ObjectServiceProxy {

        /// <summary>
        /// Makes the member of a remote member; its definition is attached when the dictionary
        /// takes it (RemoteObjectMemberDictionary.SetRangeAsync).
        /// </summary>
        private Member CreateMember(_Member member, RemoteObjectMemberDictionary members) {
            return new Member(member.MemberName, CreateValue(member.Value, members));
        }

        private static bool HasMemberType(_Member member) {
            return member.Value != null;
        }

        private static int GetMemberType(_Member member) {
            return member.Value.TypeId;
        }
    }

}
