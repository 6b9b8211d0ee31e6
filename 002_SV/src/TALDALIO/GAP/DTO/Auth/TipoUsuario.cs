/*
 * User categories that UsuarioDTO derives from the affiliation claim.
 */
namespace TALDALIO.GAP.DTO.Auth
{
    public enum TipoUsuario
    {
        PAS,
        PDI,
        Alumno,
        Ciudadano
    }
}
