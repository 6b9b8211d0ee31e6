/*
 * Carries a role: an Id that UsuarioDTO turns into role claims, a name, an EsAsignable flag and
 * its users.
 */
using SV.SharedMain.DTO.Models.Comun;

namespace TALDALIO.GAP.DTO.Auth
{
    public class RolDTO : BaseDTO
    {
        public RolDTO()
        {
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public bool EsAsignable { get; set; }
        public List<UsuarioDTO> Usuarios { get; set; }
    }
}
