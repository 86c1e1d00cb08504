namespace Common.Utils.Http
{
    /// <summary>
    /// The operation a request performs, as BaseODataController.AuthenticateUser checks it against API_ACCESS_LIST.
    /// The names are aliases in four groups: Read (GET, SET_READ), Create (POST, SET_CREATE; GetActionResult answers 201 for it),
    /// Update (PUT, SET_UPDATE) and Delete (PATCH, checked against SET_UPDATE). Put and Patch stay two values because
    /// controllers switch over them; PATCH shares Delete's value, as nothing issues an HTTP DELETE.
    /// </summary>
    public enum HttpMethodType
    {
        Read = 0, Get = Read, GET = Read, READ = Read,
        Create = 1, Post = Create, POST = Create, HttpPost = Create,
        Update = 2, Put = Update, PUT = Update, HttpPut = Update,
        Delete = 3, Patch = Delete, PATCH = Delete, HttpPatch = Delete
    }
}
