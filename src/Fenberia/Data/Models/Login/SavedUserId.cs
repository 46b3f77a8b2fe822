namespace Fenberia.Data.Models.Login
{
    public class SavedUserId
    {
        public string AccountTypeIndex { get; set; }
    }
}
