// Stand-in for package IdentityModel (3.x client API): where the client credentials go.
namespace IdentityModel.Client
{
    public enum AuthenticationStyle
    {
        /// <summary>
        /// In an HTTP Basic Authorization header.
        /// </summary>
        BasicAuthentication,

        /// <summary>
        /// As client_id and client_secret in the form body.
        /// </summary>
        PostValues
    }
}
