using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace AdvancedMergerToolkit
{
    /// <summary>
    /// Serves as a container to house and handle all <see href="https://docs.unity3d.com/ScriptReference/Material.html"> Materials </see> <br/>
    /// throughout all <see cref="MergerObjectInfo"/> passed to this container. <br/>
    /// per material, a merged material will be generated and applied to all objects that use that material.
    /// </summary>
    [Serializable]
    public class MergerMaterial
    {
        #region Variables

        #region Main Settings

        /// <summary>
        /// If the materials on the objects that pass through this merger should be merged, or simply linked to its root baked data
        /// </summary>
        public bool mergeMaterial = false;


        /// <summary>
        /// How the material is merged together.<br/>
        /// The Normal merge allows full control over changing material parameters, as it will always create new materials.<br/>
        /// The Only Atlases mode, won't create a new material. It will only merge textures and atlas them, meaning no material property can be changed.<br/>
        /// The Align mode will create a new material, which all its parameters can be changed, and all its textures atlassed, but it only supports a limited number of textures. It also forces a framing on the atlasses, so different parameters can be mixed up together (like metallic and normal) as it establishes that all metallic and normals atlasses should be as close or the same as each other.
        /// </summary>
        public EMergerMaterialType materialMergerType = EMergerMaterialType.Default;

        /// <summary>
        /// Indicates if the rendering process should reference a GameObject's pre-established or "preBaked" MeshRenderer component, or create 
        /// a new one during the rendering operation.
        /// </summary>
        public bool useGlobalPreSetupData = true;


        /// <summary>
        /// If the rendering process should use preset data for baked material data
        /// </summary>
        public bool useGlobalBakedData = false;

        /// <summary>
        /// If materials that have out bounds uvs should be calculated differently.<br/>
        /// If this is true, it will try to merge all the materials that share the same uvs. It will calculate based on the size of the uvs
        /// and those that have similar uvs, will be merged with each other.<br/>
        /// "Similar uvs" means that <br/>if the uvs are let's say (0.5, 0.5) and (0.6, 0.6), which is a difference of 0.1, 
        /// and the material has a size (1,1), these materials will be aligned with each other and merged.<br/> But if the size of the uv is, let's say, (0.1, 0.1) then both materials who have a difference of 0.1, will not be merged, since they are too far apart from each other.
        /// </summary>
        public bool calculateForOutOfBoundsUvs = false;


        /// <summary>
        /// What is the generic material that will be applied to all materials.<br/>
        /// The Generic Material is in charge of merging all materials together. It will take all materials and merge them together into a single material that allows for many more materials to share the same material in a single draw call.
        /// </summary>
        public MergerMaterialSettings genericMaterial;

        /// <summary>
        /// What are Specific Materials?<br/>
        /// Specific Materials are materials, that are not merged with any other Generic Material. They are seen as "Special", and will only merge with specific materials.<br/>
        /// This means that if you have two eyes in a head, these two eyes will have their own singular material that was not merged with your generic material, you can set them as you wish in these specific materials.
        /// </summary>
        public List<MergerMaterialSettings> specificMaterials;

        #endregion

        #region Hidden Parameters (Auto setup)

        /// <summary>
        /// The data that is preset with a game object that allows for quick access to its material data when merging
        /// </summary>
        public List<MergerMaterialBakedData> bakedData;
        #endregion


        #endregion


        #region Functions

        /// <summary>
        /// Determines if all Material Merger settings are valid
        /// </summary>
        /// <param name="displayDialogue">Indicates whether a non valid situation should also show in the editor</param>
        public bool IsValid(Merger merger, bool displayDialogue = true)
        {
            // Checks stop at the first failure, so only one dialog is shown.
            if (genericMaterial == null)
            {
                MergerFunctions.DisplayErrorDialog(merger, "Material Merger", "Generic Material must be assigned", "Ok", displayDialogue);
                return false;
            }

            if (!genericMaterial.IsValid(displayDialogue))
            {
                return false;
            }

            // A null specific list is valid. A null entry inside it is not.
            if (specificMaterials != null)
            {
                foreach (MergerMaterialSettings s in specificMaterials)
                {
                    if (s == null)
                    {
                        MergerFunctions.DisplayErrorDialog(merger, "Material Merger", "All Specific Materials in Merger Material must be assigned", "Ok", displayDialogue);
                        return false;
                    }
                    if (!s.IsValid(displayDialogue))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Generates the merged materials and returns them in a new <see cref="MergerSavedData"/>
        /// </summary>
        /// <param name="objects">The objects to merge</param>
        /// <param name="namingData">The naming data containers for this operation.</param>
        public MergerSavedData GenerateMaterialMergerData(List<MergerObjectInfo> objects, NamingData namingData)
        {
            // Setup
            Dictionary<Material, MergerMaterialObjectsLink> linkedMaterialInfo = new Dictionary<Material, MergerMaterialObjectsLink>();
            List<MergerMaterialObjectsLink> materialObjectLink = new List<MergerMaterialObjectsLink>();


            LinkMaterials(objects, linkedMaterialInfo, materialObjectLink);


            Dictionary<MergerMaterialSettings, List<MergerMaterialObjectsLink>> materialObjectLinkSpecific = new Dictionary<MergerMaterialSettings, List<MergerMaterialObjectsLink>>();



            MergerSavedData finalData;



            // Per material setting.. link it towards objects in some way.
            // This of course can have leftovers in the main link.
            #region Get all specific materials

            if (specificMaterials == null)
            {
                specificMaterials = new List<MergerMaterialSettings>();
            }


            HashSet<Material> alreadyDoneMaterials = new HashSet<Material>();

            // List order is priority: once a material is claimed by an earlier specific settings
            // entry, it never joins a later one or the generic group.
            for (int i = 0; i < specificMaterials.Count; i++)
            {
                List<MergerMaterialObjectsLink> specificLinkedObjects = new List<MergerMaterialObjectsLink>();


                #region Shader specific

                if (specificMaterials[i].specificShaders == null)
                {
                    specificMaterials[i].specificShaders = new List<Shader>();
                }

                if (specificMaterials[i].specificShaders.Count > 0)
                {
                    HashSet<Shader> shaders = new HashSet<Shader>(specificMaterials[i].specificShaders);


                    foreach (MergerMaterialObjectsLink m in materialObjectLink)
                    {
                        // Shader matches are checked before explicit materials, so a material
                        // claimed here is skipped by the explicit list below and by every later
                        // settings entry.
                        if (shaders.Contains(m.originalMaterial.shader) && !alreadyDoneMaterials.Contains(m.originalMaterial))
                        {
                            specificLinkedObjects.Add(m);
                            alreadyDoneMaterials.Add(m.originalMaterial);
                            continue;
                        }
                    }
                }
                #endregion


                #region Material Specific
                foreach (Material item in specificMaterials[i].specificMaterials)
                {
                    if (item == null)
                    {
                        continue;
                    }


                    if (linkedMaterialInfo.ContainsKey(item) && !alreadyDoneMaterials.Contains(item))
                    {
                        specificLinkedObjects.Add(linkedMaterialInfo[item]);
                        alreadyDoneMaterials.Add(item);
                        continue;
                    }
                }
                #endregion


                materialObjectLinkSpecific[specificMaterials[i]] = specificLinkedObjects;
            }

            #endregion

            #region Get all non specific materials


            // Capture non added material as the "else" choice for the "generic" material
            List<MergerMaterialObjectsLink> genericLinkedObjects = new List<MergerMaterialObjectsLink>();

            if (genericMaterial.materialsToIgnore == null)
            {
                genericMaterial.materialsToIgnore = new List<Material>();
            }
            HashSet<Material> materialsToIgnore = new HashSet<Material>(genericMaterial.materialsToIgnore);

            // The generic group receives every material not claimed by a specific entry and not in
            // materialsToIgnore. Ignored materials stay in materialsLink but get no target
            // material or rect here.
            foreach (MergerMaterialObjectsLink m in materialObjectLink)
            {
                if (!materialsToIgnore.Contains(m.originalMaterial) && !alreadyDoneMaterials.Contains(m.originalMaterial))
                {
                    genericLinkedObjects.Add(m);
                }
            }

            materialObjectLinkSpecific[genericMaterial] = genericLinkedObjects;

            #endregion

            foreach (KeyValuePair<MergerMaterialSettings, List<MergerMaterialObjectsLink>> m in materialObjectLinkSpecific)
            {
                MergerMaterialSettings materialSettings = m.Key;
                List<MergerMaterialObjectsLink> objectsLinked = m.Value;


                // Ignore
                if (objectsLinked.Count == 0)
                {
                    continue;
                }


                // mergedTextures[i] belongs to materialSettings.textures[i].
                // GenerateCombinedMaterial relies on that index pairing to assign each atlas to
                // its property.
                Texture2D[] mergedTextures = GenerateAllMergedTextures(materialSettings, objectsLinked, materialSettings.textures, namingData);
                GenerateCombinedMaterial(materialSettings, objectsLinked, mergedTextures, namingData, materialSettings.targetName);
            }

            finalData = new MergerSavedData();
            // The returned list holds every link, including ignored and unmatched materials, in
            // first-seen object order.
            finalData.materialsLink = materialObjectLink;

            return finalData;
        }


        /// <summary>
        /// Merges all objects together based on the saved data of this merge.<br/>
        /// There may be objects that were not processed in the first place, since it was using out of bounds uvs.<br/>
        /// In tis case, it will be processed here.
        /// </summary>
        /// <param name="objects">The objects to merge</param>
        /// <param name="mergedData">The saved data that this merger has previously created</param>
        public List<MergerObjectInfo> MergeAllObjects(List<MergerObjectInfo> objects, MergerSavedData mergedData)
        {
            List<MergerMaterialObjectsLink> materialObjectLink;



            #region out of bounds uvs specific

            // If material has specific uvs that are out of bounds..
            if (calculateForOutOfBoundsUvs)
            {
                // Objects whose uvs fall outside every baked link's bounds, or whose material has
                // no baked link, collect here.
                List<MergerObjectInfo> mergerObjectsLeftOver = new List<MergerObjectInfo>(objects.Count);

                // Starts from the baked links. The runtime links for leftovers are appended after
                // them, so baked links come first in the result.
                materialObjectLink = new List<MergerMaterialObjectsLink>(mergedData.bakedMaterialsLink);
                Dictionary<Material, MergerMaterialObjectsLink> linkedMaterialInfo = new Dictionary<Material, MergerMaterialObjectsLink>();

                foreach (MergerMaterialObjectsLink m in materialObjectLink)
                {
                    // Object lists are cleared before relinking so objects from a previous run are
                    // not merged again.
                    m.objects.Clear();
                    linkedMaterialInfo[m.originalMaterial] = m;
                }


                // If there are objects left over, will be returned in left over container.
                LinkBakedMaterialsWithOutOfBoundsLeftOver(objects, linkedMaterialInfo, mergerObjectsLeftOver);

                // If there are objects leftover, then it must have uvs that are out of bounds.. calculate extents
                if (mergerObjectsLeftOver.Count > 0)
                {
                    // Leftovers are matched against the links from GenerateMaterialMergerData. A
                    // material found in neither gets a new link with no target material or rect.
                    List<MergerMaterialObjectsLink> leftOverMaterialObjectLink = mergedData.materialsLink;

                    linkedMaterialInfo.Clear();
                    foreach (MergerMaterialObjectsLink m in leftOverMaterialObjectLink)
                    {
                        m.objects.Clear();
                        linkedMaterialInfo[m.originalMaterial] = m;
                    }


                    LinkMaterials(mergerObjectsLeftOver, linkedMaterialInfo, leftOverMaterialObjectLink);
                    materialObjectLink.AddRange(leftOverMaterialObjectLink);
                }
            }

            #endregion

            #region Others
            else
            {
                materialObjectLink = mergedData.materialsLink;

                Dictionary<Material, MergerMaterialObjectsLink> linkedMaterialInfo = new Dictionary<Material, MergerMaterialObjectsLink>();

                foreach (MergerMaterialObjectsLink m in materialObjectLink)
                {
                    m.objects.Clear();
                    linkedMaterialInfo[m.originalMaterial] = m;
                }

                LinkMaterials(objects, linkedMaterialInfo, materialObjectLink);
            }
            #endregion


            List<MergerObjectInfo> finalObjectInfo = new List<MergerObjectInfo>(objects.Count);

            foreach (MergerMaterialObjectsLink m in materialObjectLink)
            {
                // Links with no objects produce no output, so the result holds one entry per
                // linked object.
                if (m.objects.Count > 0)
                {
                    List<MeshData> finalMeshData = GenerateNewMeshData(m);
                    List<MergerObjectInfo> newObjectInfos = GenerateFinalObjectInfoList(m, finalMeshData, m.targetMaterial);

                    finalObjectInfo.AddRange(newObjectInfos);
                }
            }

            return finalObjectInfo;
        }


        /// <summary>
        /// Adds all <see cref="Material"/>s into its own class (<see cref="MergerMaterialObjectsLink"/>) along with all <see cref="MergerObjectInfo"/> using it.
        /// </summary>
        /// <param name="objects">The objects that will be mixed into the link</param>
        /// <param name="link">The dictionary that holds all mixes of <see cref="MergerObjectInfo"/></param>
        /// <param name="materialObjectLink">The list that holds all final <see cref="MergerMaterialObjectsLink"/> </param>
        void LinkMaterials(List<MergerObjectInfo> objects, Dictionary<Material, MergerMaterialObjectsLink> link, List<MergerMaterialObjectsLink> materialObjectLink)
        {
            // One link per distinct material, in first-seen order. Objects sharing a material
            // share that link.
            foreach (MergerObjectInfo obj in objects)
            {
                Material material = obj.material;

                if (!link.ContainsKey(material))
                {
                    var mergerMaterialObject = new MergerMaterialObjectsLink(material);
                    link[material] = mergerMaterialObject;
                    materialObjectLink.Add(mergerMaterialObject);
                }

                link[material].objects.Add(obj);
            }
        }

        /// <summary>
        /// Adds all <see cref="Material"/>s into its own class (<see cref="MergerMaterialObjectsLink"/>) along with all <see cref="MergerObjectInfo"/> using it. <br/>
        /// leftoverObjects will have any objects that are not using the <paramref name="link"/>.
        /// </summary>
        /// <param name="objects">Objects that will be mixed into the <paramref name="link"/> variable</param>
        /// <param name="link">The dictionary that holds all mixes of <see cref="MergerObjectInfo"/></param>
        /// <param name="leftoverObjects">The leftover objects of <paramref name="objects"/> if they were not found within <paramref name="link"/></param>
        void LinkBakedMaterialsWithOutOfBoundsLeftOver(List<MergerObjectInfo> objects, Dictionary<Material, MergerMaterialObjectsLink> link, List<MergerObjectInfo> leftoverObjects)
        {
            foreach (MergerObjectInfo obj in objects)
            {
                Material material = obj.material;


                // An object joins a baked link only when its material matches and its uvs are
                // either in bounds or inside that link's stored bounds.
                if (link.ContainsKey(material))
                {
                    Vector4 offsetScaleUvsOutOfBounds;

                    // Check if this mesh has out of bounds uv's.
                    if (obj.mesh.GetOutOfBounds(out offsetScaleUvsOutOfBounds))
                    {
                        // If it belongs in the link, then add, else, add it to leftover
                        if (link[material].IsInsideBounds(offsetScaleUvsOutOfBounds))
                        {
                            link[material].objects.Add(obj);
                        }
                        else
                        {
                            leftoverObjects.Add(obj);
                        }
                    }
                    // Continue as usual..
                    else
                    {
                        link[material].objects.Add(obj);
                    }
                }
                else
                {
                    leftoverObjects.Add(obj);
                }
            }
        }



        /// <summary>
        /// Extracts all textures according to the materials.<br/>
        /// Gets a list of all <see cref="Texture"/>s from a <see cref="Material"/> by checking <see cref="MergerMaterialTextureSettings"/>.<br/>
        /// Each <see cref="MergerMaterialTextureSettings"/> will hold a texture per material.<br/>
        /// Given 3 textures, each with 3 materials these textures share, we'll end with the outer array having dimension of 3 and the inner lists having dimensions of 3, thus representing materials with their different textures.
        /// </summary>
        /// <param name="materialSettings">The <see cref="MergerMaterialSettings"/> that will house all texture data</param>
        /// <param name="materialLink">The material holding all <see cref="MergerObjectInfo"/></param>
        /// <param name="textureSettings">The texture settings fore each iterations. Here is where a merged material also has the property "name"</param>
        /// <param name="namingData">The naming data containers for this operation.</param>
        List<TextureData>[] GetTextureDataFromMaterials(MergerMaterialSettings materialSettings, List<MergerMaterialObjectsLink> materialLink, List<MergerMaterialTextureSettings> textureSettings, NamingData namingData)
        {
            int count = materialSettings.textures.Count;

            List<TextureData>[] textures = new List<TextureData>[count];

            for (int i = 0; i < textures.Length; i++)
            {
                textures[i] = new List<TextureData>(materialLink.Count);
            }

            // Shared across every setting and material of this call, so the substance lookup sees
            // what was already handled.
            HashSet<int> substancesDone = new HashSet<int>();

            // Outer index is the texture setting and inner index is the link. E.g. 3 settings and
            // 4 materials give 3 lists of 4 entries each.
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < materialLink.Count; j++)
                {
                    Material material = materialLink[j].originalMaterial;


                    TextureData textureData = new TextureData();

                    List<string> textParams = materialSettings.textures[i].properties;
                    Texture tex = MaterialFunctions.GetTexture(material, textParams, out var propertyFoundHere);


                    #region Check for substance

                    Texture texSubstance = SubstanceFunctions.GetSubstanceTexture(tex, substancesDone, namingData.pathSubstances);

                    if (texSubstance != null)
                    {
                        tex = texSubstance;
                        textureData.isSubstanceTexture = true;
                    }
                    #endregion


                    // Apply properties that copies a property from one texture to another like color copy Alpha
                    foreach (MergerMaterialTextureProperty p in textureSettings[i].propertiesToApply)
                    {
                        textureData.ApplyPropertyToColor(material, p);
                    }


                    // If there's no texture on the material.. setup a single color
                    if (tex == null || !(tex is Texture2D))
                    {
                        textures[i].Add(textureData);
                        continue;
                    }



                    textureData.SetAsTextureData((Texture2D)tex);


                    // The offset/scale property defaults to the property the texture was found on.
                    // The overrides below replace it only when a matching property exists on this
                    // material.
                    string propertyOffsetScale = propertyFoundHere;


                    #region Get property offsetScale overriden.

                    if (materialSettings.textures[i].offsetAndScaleTarget == EOffsetScaleTargetType.ListOfProperties)
                    {
                        string propertyFoundOffsetScale = MaterialFunctions.GetTextureProperty(material, materialSettings.textures[i].offsetScaleTexturesTarget);


                        if (propertyFoundOffsetScale != null)
                        {
                            propertyOffsetScale = propertyFoundOffsetScale;
                        }
                    }
                    else if (materialSettings.textures[i].offsetAndScaleTarget == EOffsetScaleTargetType.RefMaterialTextureSettings)
                    {
                        // Use another reference material to get offsetScale.
                        string propertyFoundOffsetScale = MaterialFunctions.GetTextureProperty(material, materialSettings.textures[i].offsetScaleMaterialTextureSettingsTarget.properties);

                        if (propertyFoundOffsetScale != null)
                        {
                            propertyOffsetScale = propertyFoundOffsetScale;
                        }
                    }
                    #endregion

                    // Setup offsetScale
                    Vector2 offset = material.GetTextureOffset(propertyOffsetScale);
                    Vector2 scale = material.GetTextureScale(propertyOffsetScale);

                    textureData.SetOffsetAndPadding(offset, scale);


                    #region CalculateForOutOfBoundsUvs


                    // We may have out of bonds uvs that are the same between them, and should merge out of bounds uvs if they are close to each other
                    if (calculateForOutOfBoundsUvs)
                    {
                        Vector4 boundsExtents = CalculateOutOfBoundsUvsExtents(materialLink[j]);


                        textureData.hasOutOfBoundsUvs = true;
                        textureData.outOfBoundsUvsMin = new Vector2(boundsExtents.x, boundsExtents.y);
                        textureData.outOfBoundsUvsMax = new Vector2(boundsExtents.z, boundsExtents.w);

                        materialLink[j].hasOutOfBoundsUvs = true;
                        materialLink[j].outOfBoundsUvsMin = new Vector2(boundsExtents.x, boundsExtents.y);
                        materialLink[j].outOfBoundsUvsMax = new Vector2(boundsExtents.z, boundsExtents.w);
                    }

                    #endregion
                    textures[i].Add(textureData);
                }
            }

            // Any entry still without data after this pass becomes a 32-pixel block of the
            // setting's default colour, so packing and copying always have a size and content.
            MakeSureAllTexturesValid(textures, materialSettings);
            return textures;
        }

        /// <summary>
        /// Makes sure all textures has data.
        /// </summary>
        void MakeSureAllTexturesValid(List<TextureData>[] textures, MergerMaterialSettings materialSettings)
        {
            for (int i = 0; i < textures.Length; i++)
            {
                List<TextureData> datas = textures[i];


                for (int j = 0; j < datas.Count; j++)
                {
                    if (!datas[j].hasData)
                    {
                        datas[j].SetAsSingleColor(materialSettings.textures[i].defaultTextureColor, 32);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the extents of the out of bounds uvs.
        /// </summary>
        Vector4 CalculateOutOfBoundsUvsExtents(MergerMaterialObjectsLink materialObjectLink)
        {
            // Start at the extreme values so the first uv sets both bounds.
            float minX = float.MaxValue;
            float minY = float.MaxValue;

            float maxX = float.MinValue;
            float maxY = float.MinValue;


            foreach (MergerObjectInfo o in materialObjectLink.objects)
            {
                var uvs = o.mesh.uvs;

                foreach (var list in uvs)
                {
                    for (int i = list.Count, k = 0; k < i; k++)
                    {
                        Vector2 uv = list[k];

                        if (uv.x < minX) minX = uv.x;
                        if (uv.y < minY) minY = uv.y;

                        if (uv.x > maxX) maxX = uv.x;
                        if (uv.y > maxY) maxY = uv.y;
                    }
                }
            }


            // The range always covers 0..1. E.g. uvs x from -0.5 to 0.8 and y from 0.2 to 2 give
            // (-0.5, 0, 1, 2). With no uvs at all, the result is (0, 0, 1, 1).
            minX = Mathf.Min(minX, 0);
            minY = Mathf.Min(minY, 0);

            maxX = Mathf.Max(maxX, 1);
            maxY = Mathf.Max(maxY, 1);


            return new Vector4(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Generates all merged textures according to the <see cref="MergerMaterialSettings"/>.<br/>
        /// Merges all textures of a material into a single texture according to each <see cref="MergerMaterialTextureSettings"/> of <see cref="MergerMaterialSettings.textures"/>.
        /// </summary>
        Texture2D[] GenerateAllMergedTextures(MergerMaterialSettings materialSettings, List<MergerMaterialObjectsLink> materialLink, List<MergerMaterialTextureSettings> textureSettings, NamingData namingData)
        {
            List<TextureData>[] allTextures = GetTextureDataFromMaterials(materialSettings, materialLink, textureSettings, namingData);


            // The first texture settings is always the base for the ATLAS.. meaning all other textures will share the same UVs! due to this, we get the uv rects and apply it to ALL other textures.
            Rect[] rects = GenerateAtlas(allTextures[0], textureSettings[0], out var atlasSize);
            Texture2D[] textures = new Texture2D[textureSettings.Count];


            // Generate an atlas out of all textures
            for (int i = 0; i < textures.Length; i++)
            {
                // Each atlas is rendered at the packed size of the first setting, not at its own
                // textureSize.
                textures[i] = GenerateMerge_GL(allTextures[i], materialSettings, textureSettings[i], namingData, rects, atlasSize);
            }


            // Now that we have textures generated with its uvs, we can setup the material link
            for (int i = 0; i < materialLink.Count; i++)
            {
                // rects[i] lines up with materialLink[i] because GetTextureDataFromMaterials fills
                // inner lists in link order.
                materialLink[i].targetRect = rects[i];
                materialLink[i].targetTextureDimensions = atlasSize;
            }

            return textures;
        }

        /// <summary>
        /// Generates the atlas for all materials.
        /// </summary>
        Rect[] GenerateAtlas(List<TextureData> textures, MergerMaterialTextureSettings textureSetting, out int atlasSizeResult)
        {
            Texture2D[] finalTextures = new Texture2D[textures.Count];

            for (int i = 0; i < textures.Count; i++)
            {
                TextureData texture = textures[i];

                // If it has a texture attached, use it!
                if (texture.hasData)
                {
                    finalTextures[i] = texture.texture;
                }
                else
                {
                    // A blank Alpha8 texture of the entry's size lets the packer reserve space for
                    // a material that has only a colour.
                    finalTextures[i] = new Texture2D(texture.width, texture.height, TextureFormat.Alpha8, false);
                }
            }

            Texture2D collection = new Texture2D(textureSetting.textureSize, textureSetting.textureSize, TextureFormat.Alpha8, false);

            // Padding of 2 with textureSize as the upper limit. The resulting atlas can be smaller
            // than textureSize, so its real width is read back.
            Rect[] rects = collection.PackTextures(finalTextures, 2, textureSetting.textureSize);
            int atlasSize = collection.width;


            // Since the texture uses clamp mode, we need to push the uv up by almost half a pixel, otherwise some borders will show depending on the filter mode.
            TextureFunctions.MaximizeUvSpace(rects, atlasSize, 2);



            // Destroy temporal
            if (Application.isPlaying)
            {
                GameObject.Destroy(collection);
            }
            else
            {
                GameObject.DestroyImmediate(collection);
            }


            atlasSizeResult = atlasSize;
            return rects;
        }



        /// <summary>
        /// Generates a merge (atlas) out of all <see cref="Texture"/>s of <paramref name="textures"/> using a new shader, <see cref="Shader"/> pass to copy these <see cref="Texture"/>s into a <see cref="RenderTexture"/>, copying the GPU texture 'as is' without using any CPU calculation or blitting (much faster and smoother).
        /// </summary>
        /// <param name="textures">The <see cref="Texture"/>s that will be copied to a new <see cref="RenderTexture"/></param>
        /// <param name="materialSettings">The <see cref="MergerMaterialSettings"/>s that will be used to pass data to the shader</param>
        /// <param name="textureSetting">The <see cref="MergerMaterialTextureSettings"/>s that will be used to pass data to the shader</param>
        /// <param name="rects">The Rects or UVs of the atlas</param>
        /// <param name="atlasSize">The size of the atlas from the <see cref="MergerMaterialTextureSettings.textureSize"/> setting</param>
        Texture2D GenerateMerge_GL(List<TextureData> textures, MergerMaterialSettings materialSettings, MergerMaterialTextureSettings textureSetting, NamingData namingData, Rect[] rects, int atlasSize)
        {
            // The active render texture is replaced during the copy and restored after ReadPixels.
            RenderTexture previous = RenderTexture.active;

            RenderTexture renderTexture = new RenderTexture(atlasSize, atlasSize, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
            renderTexture.name = "RenderTexture_MergerGL";

            renderTexture.Create();

            Material materialCopy = new Material(Shader.Find("Hidden/AdvancedMergerToolkit/CopyTexture"));
            Material materialCopyNormalIsPlaying = new Material(Shader.Find("Hidden/AdvancedMergerToolkit/CopyTextureNormal_IsPlaying"));
            Material materialCopyNormalIsNotPlaying = new Material(Shader.Find("Hidden/AdvancedMergerToolkit/CopyTextureNormal_NotPlaying"));

            Texture2D singleColorTexture = new Texture2D(1, 1);

            // The current sRGB write state is saved because normal maps switch it per texture. It
            // is restored after the copies.
            bool _sRGBWrite = GL.sRGBWrite;

            RenderTexture.active = renderTexture;
            GL.PushMatrix();


            GL.sRGBWrite = true;
            // Pixel space with the origin at the top left and y growing downward, matching the
            // atlas rects as scaled by atlasSize.
            GL.LoadPixelMatrix(0, atlasSize, atlasSize, 0);


            // Start coping
            for (int i = 0; i < textures.Count; i++)
            {
                TextureData texture = textures[i];


                if (!textureSetting.isNormalMap)
                {
                    if (texture.isSingleColor)
                    {
                        texture.CopySingleColorToRect_GL(renderTexture, rects[i], materialCopy, singleColorTexture);
                    }
                    else
                    {
                        texture.CopyTextureToRect_GL(renderTexture, rects[i], materialCopy);
                    }
                }
                else
                {
                    if (texture.isSingleColor)
                    {
                        GL.sRGBWrite = true;
                        texture.CopySingleColorToRect_GL(renderTexture, rects[i], materialCopy, singleColorTexture);
                    }
                    else
                    {
                        if (texture.isSubstanceTexture)
                        {
                            // Substance can leave their normal maps as linear or sRGB, depending on the settins of the substance.
                            GL.sRGBWrite = true;
                        }
                        else
                        {
                            // Non-substance normal maps are written without sRGB conversion so the
                            // encoded vectors keep their values.
                            GL.sRGBWrite = false;
                        }

                        // Separate copy shaders are used for play mode and edit mode.
                        if (Application.isPlaying)
                        {
                            texture.CopyTextureNormalToRect_GL(renderTexture, rects[i], materialCopyNormalIsPlaying);
                        }
                        else
                        {
                            texture.CopyTextureNormalToRect_GL(renderTexture, rects[i], materialCopyNormalIsNotPlaying);
                        }
                    }
                }
            }

            GL.PopMatrix();
            GL.sRGBWrite = _sRGBWrite;

            Texture2D finalTexture = new Texture2D(atlasSize, atlasSize, textureSetting.textureFormat, false);
            finalTexture.name = $"{materialSettings.targetName}_{textureSetting.targetName}";
            // Must run while the render texture is still active. It reads the whole atlas into the
            // CPU-side texture.
            finalTexture.ReadPixels(new Rect(0, 0, atlasSize, atlasSize), 0, 0);
            finalTexture.Apply();



            RenderTexture.active = previous;

            // The saved texture is the one returned and compressed, not finalTexture.
            Texture2D savedTexture = TextureFunctions.SaveMergedTexture(finalTexture, namingData.pathTextures, textureSetting.isNormalMap);

            if (Application.isPlaying)
            {
                // Compression only happens in play mode, and only when the setting asks for it.
                if (textureSetting.compressAtRunTime)
                {
                    savedTexture.Compress(textureSetting.highQualityCompress);
                }
            }

            // Clean up
            if (Application.isPlaying)
            {
                if (renderTexture != null)
                {
                    renderTexture.Release();
                }

                GameObject.Destroy(renderTexture);
                GameObject.Destroy(materialCopy);
                GameObject.Destroy(materialCopyNormalIsPlaying);
                GameObject.Destroy(materialCopyNormalIsNotPlaying);
                GameObject.Destroy(singleColorTexture);
            }
            else
            {
                GameObject.DestroyImmediate(renderTexture);
                GameObject.DestroyImmediate(materialCopy);
                GameObject.DestroyImmediate(materialCopyNormalIsPlaying);
                GameObject.DestroyImmediate(materialCopyNormalIsNotPlaying);
                GameObject.DestroyImmediate(singleColorTexture);
            }

            return savedTexture;
        }

        /// <summary>
        /// Generates each <see cref="MeshData"/> according to their <see cref="MergerMaterialObjectsLink.targetRect"/>.<br/>
        /// Will assign the merged target's uv rect to the mesh data and use its existing uvs to reorganize them accordingly.
        /// </summary>
        List<MeshData> GenerateNewMeshData(MergerMaterialObjectsLink materialLink)
        {
            List<MeshData> meshes = new List<MeshData>();


            foreach (MergerObjectInfo o in materialLink.objects)
            {
                MeshData m = o.mesh;
                // Writes the link's atlas rect and out-of-bounds range onto each object's mesh
                // data before remapping the uvs.
                m.uvRect = materialLink.targetRect;

                m.hasOutOfBoundsUvs = materialLink.hasOutOfBoundsUvs;
                m.outOfBoundsUvsMin = materialLink.outOfBoundsUvsMin;
                m.outOfBoundsUvsMax = materialLink.outOfBoundsUvsMax;

                // A lightmap index of -1 is passed as false, meaning no baked lightmap.
                m.ApplyScaledUVs(materialLink.targetRect, o.bakedLightmapIndex != -1);

                meshes.Add(m);
            }

            return meshes;
        }

        List<MeshData> GenerateNewMeshData(List<MergerMaterialObjectsLink> materialLink)
        {
            List<MeshData> meshes = new List<MeshData>();

            for (int i = 0; i < materialLink.Count; i++)
            {
                MergerMaterialObjectsLink link = materialLink[i];

                // Meshes are appended link by link and object by object.
                // GenerateFinalObjectInfoList walks the same order to pair them back.
                foreach (MergerObjectInfo o in link.objects)
                {
                    MeshData m = o.mesh;
                    m.uvRect = link.targetRect;
                    m.hasOutOfBoundsUvs = link.hasOutOfBoundsUvs;
                    m.outOfBoundsUvsMin = link.outOfBoundsUvsMin;
                    m.outOfBoundsUvsMax = link.outOfBoundsUvsMax;
                    m.ApplyScaledUVs(link.targetRect, o.bakedLightmapIndex != -1);

                    meshes.Add(m);
                }
            }

            return meshes;
        }



        /// <summary>
        /// Generates a combined material according to all textures and material settings, like shader and their variants, as well as copy all textures to each texture in the material according to the <see cref="MergerMaterialTextureSettings.targetProperty"/>.
        /// </summary>
        Material GenerateCombinedMaterial(MergerMaterialSettings materialSettings, List<MergerMaterialObjectsLink> materialLink, Texture2D[] mergedTextures, NamingData namingData, string name)
        {
            Material material = new Material(materialSettings.shader);
            material.name = name;


            // Either the standard blend-mode setup or the configured render queue applies, never
            // both.
            if (materialSettings.useStandardShaderBlendMode)
            {
                MaterialFunctions.SetupStandardMaterialWithBlendMode(material, materialSettings.targetStandardShaderBlendMode);
            }
            else
            {
                material.renderQueue = (int)materialSettings.targetRenderQueue;
            }


            if (materialSettings.shaderVariants != null)
            {
                foreach (string variant in materialSettings.shaderVariants)
                {
                    material.EnableKeyword(variant);
                }
            }

            for (int i = 0; i < materialSettings.textures.Count; i++)
            {
                MergerMaterialTextureSettings t = materialSettings.textures[i];

                // Target properties missing from the shader are skipped without error, and that
                // atlas stays unassigned.
                if (material.HasProperty(t.targetProperty))
                {
                    material.SetTexture(t.targetProperty, mergedTextures[i]);
                }
            }



            // Link
            foreach (var m in materialLink)
            {
                m.targetMaterial = material;
            }


            return material;
        }



        /// <summary>
        /// Associates each <see cref="MergerObjectInfo"/> with possible new meshes and material.
        /// </summary>
        List<MergerObjectInfo> GenerateFinalObjectInfoList(List<MergerMaterialObjectsLink> materialLink, List<MeshData> finalMeshes, Material material)
        {
            List<MergerObjectInfo> objects = new List<MergerObjectInfo>();


            // k runs across all links, so finalMeshes must hold exactly one mesh per object in the
            // same traversal order.
            int k = 0;

            foreach (MergerMaterialObjectsLink m in materialLink)
            {
                for (int i = 0; i < m.objects.Count; i++)
                {
                    MergerObjectInfo objectInfoFinal = new MergerObjectInfo(m.objects[i].gameObject, m.objects[i].renderer, finalMeshes[k], material);
                    k++;

                    objects.Add(objectInfoFinal);
                }
            }

            return objects;
        }

        List<MergerObjectInfo> GenerateFinalObjectInfoList(MergerMaterialObjectsLink materialLink, List<MeshData> finalMeshes, Material material)
        {
            List<MergerObjectInfo> objects = new List<MergerObjectInfo>();


            // With a single link, k always equals i.
            int k = 0;

            for (int i = 0; i < materialLink.objects.Count; i++)
            {
                MergerObjectInfo objectInfoFinal = new MergerObjectInfo(materialLink.objects[i].gameObject, materialLink.objects[i].renderer, finalMeshes[k], material);
                k++;

                objects.Add(objectInfoFinal);
            }

            return objects;
        }
        #endregion
    }
}
