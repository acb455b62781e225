-- Stand-in de los otros sistemas para los usuarios del directorio de prueba (usuarios.txt):
-- la vista VTAPAP_OIM11_UsuarioS del otro sistema, como tabla en la misma base, y las identidades
-- que el gestor de identidades deja en TB_USUARIOS_OIM. mgomez no tiene identidad.
CREATE TABLE VTAPAP_OIM11_UsuarioS (
    Documento VARCHAR(15),
    Login_OIM VARCHAR(50),
    Nombre VARCHAR(100),
    Correo VARCHAR(150),
    Imagen VARCHAR(200),
    Cargo VARCHAR(100),
    Perfil VARCHAR(10)
);

INSERT INTO VTAPAP_OIM11_UsuarioS VALUES ('1020304050', 'jperez', 'JUAN PEÑA ROJAS', 'jperez@example.com', 'jperez.png', 'Coordinador', '2');

INSERT INTO TB_USUARIOS_OIM (identification, username, names, lastnames, profileId) VALUES ('1020304050', 'jperez', 'JUAN', 'PEÑA ROJAS', 2);
