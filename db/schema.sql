-- Schema of the SDI database (MariaDB). Tables and columns follow GenericDAL's naming:
-- the table and key from the entity class, the other columns in lower snake_case.
SET NAMES utf8mb4;

CREATE TABLE usuario (
    id_usuario INT AUTO_INCREMENT PRIMARY KEY,
    login VARCHAR(50) NOT NULL UNIQUE,
    senha VARCHAR(64) NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE empresa (
    id_empresa INT AUTO_INCREMENT PRIMARY KEY,
    nome VARCHAR(100) NOT NULL,
    razao_social VARCHAR(150),
    cnpj VARCHAR(18),
    responsavel VARCHAR(100),
    telefone VARCHAR(30),
    email VARCHAR(100),
    tipo CHAR(1)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE opi (
    id_opi VARCHAR(9) PRIMARY KEY,
    cod_empresa CHAR(1) NOT NULL,
    ncc VARCHAR(8) NOT NULL,
    proposta VARCHAR(30),
    embarcacao VARCHAR(100),
    dt_abertura DATE
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE tipo_documento (
    id_tipo_documento INT AUTO_INCREMENT PRIMARY KEY,
    descricao VARCHAR(100) NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE opi_usuario (
    id_opi_usuario INT AUTO_INCREMENT PRIMARY KEY,
    id_opi VARCHAR(9) NOT NULL,
    id_usuario INT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE sdi_perfil (
    id_perfil INT AUTO_INCREMENT PRIMARY KEY,
    descricao VARCHAR(50) NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE sdi_usuario_perfil (
    id_usuario_perfil INT AUTO_INCREMENT PRIMARY KEY,
    id_usuario INT NOT NULL,
    id_perfil INT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE sdi_usuario_dados_pessoais (
    id_usuario INT PRIMARY KEY,
    nome VARCHAR(100) NOT NULL,
    email VARCHAR(100)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE sdi_usuario_resp (
    id_usuario INT PRIMARY KEY,
    id_usuario_responsavel INT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE sdi_ingressante (
    id_ingressante INT AUTO_INCREMENT PRIMARY KEY,
    tipo CHAR(1) NOT NULL,
    nome VARCHAR(100) NOT NULL,
    cpf VARCHAR(14),
    estrangeiro CHAR(1) NOT NULL DEFAULT 'N',
    id_empresa INT NOT NULL DEFAULT 0,
    passaporte_numero INT,
    passaporte_data_emissao DATE,
    passaporte_data_validade DATE,
    ctps_numero INT,
    ctps_serie VARCHAR(20),
    aso_numero INT,
    aso_data_emissao DATE,
    aso_data_validade DATE,
    nr33_numero INT,
    nr33_data_emissao DATE,
    nr33_data_validade DATE,
    path_contrato VARCHAR(255),
    path_qualificacao_civil VARCHAR(255)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE sdi_declaracao_ingresso (
    id_declaracao_ingresso INT AUTO_INCREMENT PRIMARY KEY,
    id_ingressante INT NOT NULL,
    empresa CHAR(1) NOT NULL,
    opi VARCHAR(8) NOT NULL,
    data_inicial DATE NOT NULL,
    data_final DATE NOT NULL,
    estado INT NOT NULL DEFAULT 0,
    id_usuario INT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE sdi_historico_di (
    id_historico_di INT AUTO_INCREMENT PRIMARY KEY,
    id_declaracao_ingresso INT NOT NULL,
    descricao VARCHAR(500) NOT NULL,
    data DATETIME NOT NULL,
    id_usuario INT NOT NULL
) DEFAULT CHARSET = utf8mb4;

INSERT INTO sdi_perfil (id_perfil, descricao) VALUES
    (1, 'ADMINISTRADOR'), (2, 'CHEFE'), (3, 'CAIXA'), (4, 'COMPLIANCE'), (5, 'OPE'), (6, 'OPE_RESTRITO');
