/*
 * Holds a user's identity and document data and converts it to and from security claims. ToClaims
 * writes the fields as named claims and derives an affiliation claim from the roles.
 * FromClaimsPrincipal reads those claim names back, rebuilds the document from the schac
 * identifier when needed, and sets the user type from the affiliation. The ClaimsPrincipal
 * constructor and the BuildUsuarioDTO factories both go through FromClaimsPrincipal. Some
 * properties also carry MiniExcel column attributes for spreadsheets.
 */
using MiniExcelLibs.Attributes;
using System.Security.Claims;
using System.Text.Json.Serialization;

namespace TALDALIO.GAP.DTO.Auth
{

    public class UsuarioDTO
    {

        public UsuarioDTO()
        {

        }
        /// <summary>
        /// Copies the result of FromClaimsPrincipal field by field; colectivo, subcolectivo,
        /// apellido1 and apellido2 stay null because no claim fills them. A null user leaves every
        /// property at its default.
        /// </summary>
        public UsuarioDTO(ClaimsPrincipal user)
        {
            if (user != null)
            {
                var _usuario = FromClaimsPrincipal(user);

                this.idg_riu = _usuario.idg_riu;
                this.usuario = _usuario.usuario;
                this.email = _usuario.email;
                this.nombre = _usuario.nombre;
                this.apellido1 = _usuario.apellido1;
                this.apellido2 = _usuario.apellido2;
                this.apellidos = _usuario.apellidos;
                this.documento = _usuario.documento;
                this.numero_documento = _usuario.numero_documento;
                this.tipo_documento = _usuario.tipo_documento;
                this.id_tipo_documento = _usuario.id_tipo_documento;
                this.usuario_simulador = _usuario.usuario_simulador;
                this.token_simulador = _usuario.token_simulador;
                this.tipo = _usuario.tipo;
                this.Roles = _usuario.Roles;
                this.token_id = _usuario.token_id;
            }
        }

        public static UsuarioDTO BuildUsuarioDTO()
        {
            return new UsuarioDTO();
        }

        public static UsuarioDTO BuildUsuarioDTO(ClaimsPrincipal user)
        {
            return new UsuarioDTO(user);
        }

        public long idg_riu { get; set; }
        public string? usuario { get; set; }
        /// <summary>
        /// MiniExcel attributes give each column's header and position; by index the sheet runs
        /// documento, nombre, apellido1, apellido2, apellidos, e-Mail.
        /// </summary>
        [ExcelColumnName("e-Mail")]
        [ExcelColumnIndex(6)]
        public string? email { get; set; }
        [ExcelColumnName("Nombre")]
        [ExcelColumnIndex(2)]
        public string? nombre { get; set; }
        [ExcelColumnName("Apellido1")]
        [ExcelColumnIndex(3)]
        public string? apellido1 { get; set; }
        [ExcelColumnName("Apellido2")]
        [ExcelColumnIndex(4)]
        public string? apellido2 { get; set; }
        [ExcelColumnName("Apellidos")]
        [ExcelColumnIndex(5)]
        public string? apellidos { get; set; }
        [ExcelColumnName("NIF/CIF")]
        [ExcelColumnIndex(1)]
        public string? documento { get; set; }
        public string? numero_documento { get; set; }
        public int tipo_documento { get; set; }
        /// <summary>
        /// Tipo de documento S = ciudadano sin dni 
        /// </summary>
        public string? id_tipo_documento { get; set; }
        public string? colectivo { get; set; }
        public string? subcolectivo { get; set; }
        public string? usuario_simulador { get; set; }
        public string? token_simulador { get; set; }
        public string? token_id { get; set; }
        /// <summary>
        /// Left out of System.Text.Json output; ToClaims never writes it, and FromClaimsPrincipal
        /// derives it from the affiliation claim.
        /// </summary>
        [JsonIgnore]
        public TipoUsuario tipo { get; set; }

        /// <summary>
        /// Only Id survives a round trip through claims, because FromClaimsPrincipal rebuilds each
        /// RolDTO from a role claim value.
        /// </summary>
        public List<RolDTO> Roles { get; set; }

        /// <summary>
        /// Produces the claims that FromClaimsPrincipal reads back. Null strings become empty claim
        /// values, while the simulator and jti claims are written only when non-empty. If rol is
        /// given and held, only that role is emitted; otherwise every role is.
        /// </summary>
        public List<Claim> ToClaims(string? rol = null)
        {
            var _claims = new List<Claim>();
            var _eduPerson = "member@taldalio.es";

            if (Roles != null && Roles.Count > 0)
            {
                // Affiliation follows the first match in the order pdi, alumno, admin, so a user
                // with both pdi and alumno is faculty; with no roles or none of these it stays
                // member, which reads back as Ciudadano.
                if (Roles.Exists(r => r.Id == "pdi")) _eduPerson = "faculty@taldalio.es";
                else if (Roles.Exists(r => r.Id == "alumno")) _eduPerson = "student@taldalio.es";
                else if (Roles.Exists(r => r.Id == "admin")) _eduPerson = "staff@taldalio.es";
            }
            //claims para la identidad
            _claims.Add(new Claim("uid", usuario ?? ""));
            _claims.Add(new Claim("mail", email ?? ""));
            _claims.Add(new Claim("idgriu", $"{idg_riu}"));
            _claims.Add(new Claim("givenName", nombre ?? ""));
            // Puts id_tipo_documento and documento after a fixed prefix, with nulls as empty text;
            // S and 12345 give a value ending in :es:S:12345.
            _claims.Add(new Claim("schacPersonalUniqueID", "urn:mace:terena.org:schac:personalUniqueID:es:" + id_tipo_documento + ":" + documento));
            _claims.Add(new Claim("eduPersonScopedAffiliation", _eduPerson));
            _claims.Add(new Claim("sn", apellidos ?? ""));
            //claims para mantener el contexto de proxy
            _claims.Add(new Claim("documento", documento ?? ""));
            _claims.Add(new Claim("numero_documento", numero_documento ?? ""));
            _claims.Add(new Claim("tipo_documento", $"{tipo_documento}"));
            _claims.Add(new Claim("id_tipo_documento", id_tipo_documento ?? ""));
            if (!string.IsNullOrEmpty(usuario_simulador)) _claims.Add(new Claim("usuario_simulador", usuario_simulador ?? ""));
            if (!string.IsNullOrEmpty(token_simulador)) _claims.Add(new Claim("token_simulador", token_simulador ?? ""));
            if (!string.IsNullOrEmpty(token_id)) _claims.Add(new Claim("jti", token_id ?? ""));

            if (Roles != null && Roles.Count > 0)
            {
                // A rol the user does not hold falls back to emitting all roles rather than none.
                if (!string.IsNullOrEmpty(rol) && Roles.Exists(r => r.Id == rol))
                    _claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", rol));
                else
                    Roles.ForEach(r =>
                    {
                        _claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", r.Id));
                    });
            }
            return _claims;
        }

        public static UsuarioDTO FromClaimsPrincipal(ClaimsPrincipal user)
        {
            UsuarioDTO _usuario = new UsuarioDTO();

            // A null user gets a fresh DTO whose tipo is the enum's first member, PAS.
            if (user == null) return _usuario;

            _usuario.usuario = Convert.ToString(user.FindFirst("uid")?.Value);
            _usuario.email = Convert.ToString(user.FindFirst("mail")?.Value);
            // idg_riu stays 0 when the claim is missing or is not a valid long.
            if (long.TryParse(user.FindFirst("idgriu")?.Value, out long _idgriu)) _usuario.idg_riu = _idgriu;
            _usuario.nombre = Convert.ToString(user.FindFirst("givenName")?.Value);
            _usuario.apellidos = Convert.ToString(user.FindFirst("sn")?.Value);
            _usuario.documento = Convert.ToString(user.FindFirst("documento")?.Value);
            _usuario.numero_documento = Convert.ToString(user.FindFirst("numero_documento")?.Value);
            // Convert.ToInt32 maps a missing claim to 0 and throws FormatException for text that
            // is not an integer.
            _usuario.tipo_documento = Convert.ToInt32(user.FindFirst("tipo_documento")?.Value);
            if (int.TryParse(user.FindFirst("tipo_documento")?.Value, out int _tipo_documento)) _usuario.tipo_documento = _tipo_documento;
            _usuario.id_tipo_documento = Convert.ToString(user.FindFirst("id_tipo_documento")?.Value);
            _usuario.usuario_simulador = Convert.ToString(user.FindFirst("usuario_simulador")?.Value);
            _usuario.token_simulador = Convert.ToString(user.FindFirst("token_simulador")?.Value);
            _usuario.token_id = Convert.ToString(user.FindFirst("jti")?.Value);

            var _schacPersonalUniqueID = Convert.ToString(user.FindFirst("schacPersonalUniqueID")?.Value);

            // ToClaims always writes documento, even when empty, so an empty value falls back to
            // the schac identifier. Splitting a value ending in :es:S:12345 on ':' gives 12345 as
            // documento and S as id_tipo_documento; with fewer than three parts, both keep what
            // was read.
            if (string.IsNullOrEmpty(_usuario.documento) && _schacPersonalUniqueID != null)
            {
                var _documento = _schacPersonalUniqueID?.Split(':');
                if (_documento != null && _documento.Length > 2)
                {
                    _usuario.documento = _documento[_documento.Length - 1];
                    _usuario.id_tipo_documento = _documento[_documento.Length - 2];
                }
            }
            var _eduPerson = Convert.ToString(user.FindFirst("eduPersonScopedAffiliation")?.Value);
            // Lower-casing makes the match case-insensitive; a missing claim or any other value,
            // affiliate and member included, gives Ciudadano.
            switch (_eduPerson?.ToLower())
            {
                case "staff@taldalio.es":
                    _usuario.tipo = TipoUsuario.PAS;
                    break;
                case "student@taldalio.es":
                    _usuario.tipo = TipoUsuario.Alumno;
                    break;
                case "faculty@taldalio.es":
                    _usuario.tipo = TipoUsuario.PDI;
                    break;
                case "affiliate@taldalio.es":
                case "member@taldalio.es":
                default:
                    _usuario.tipo = TipoUsuario.Ciudadano;
                    break;
            }
            // Role claims use the standard ClaimTypes.Role URI; each one becomes a RolDTO with
            // only Id set, and having none gives an empty list.
            _usuario.Roles = user.FindAll("http://schemas.microsoft.com/ws/2008/06/identity/claims/role")
                .Select(c => new RolDTO { Id = c.Value }).ToList();
            return _usuario;
        }
    }
}
